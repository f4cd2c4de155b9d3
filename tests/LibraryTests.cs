using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Jalrinor.Net;
using Jalrinor.Res;
using Jalrinor.Scenes;
using UnityEngine;
using Xunit;

public class LibraryTests : SceneTest
{
    /// <summary>
    /// Serves each path's bytes from 127.0.0.1 after that path's delay in milliseconds; paths under
    /// /chunked are sent without a length.
    /// </summary>
    private sealed class FileServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string url;

        public FileServer(Dictionary<string, (byte[] bytes, int delay)> files)
        {
            // Binding to port 0 lets the operating system pick a free port; the probe is stopped
            // so that HttpListener can take that port under its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            // The accept loop does not end by itself, and each request gets its own task, so one
            // path's delay does not hold back another request.
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    _ = Task.Run(async () =>
                    {
                        var file = files[context.Request.Url.AbsolutePath];
                        await Task.Delay(file.delay);
                        // A chunked response carries no Content-Length, so the client cannot learn
                        // the total size up front; other paths state it exactly.
                        if (context.Request.Url.AbsolutePath.StartsWith("/chunked"))
                        {
                            context.Response.SendChunked = true;
                        }
                        else
                        {
                            context.Response.ContentLength64 = file.bytes.Length;
                        }
                        await context.Response.OutputStream.WriteAsync(file.bytes);
                        context.Response.Close();
                    });
                }
            });
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// 5000 bytes whose values count 0 to 255 and wrap around, so index 256 holds 0.
    /// </summary>
    private static readonly byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();

    private static string Md5(byte[] bytes)
    {
        // Lower-case hex of the MD5, 32 characters, the form the tests pass as the expected hash.
        return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
    }

    private static Task<IDownloader> Download(IDownloader downloader)
    {
        var finished = new TaskCompletionSource<IDownloader>();
        // TrySetResult keeps a repeated callback from throwing; WaitAsync turns a downloader that
        // never finishes into a TimeoutException after 20 seconds instead of a hung test.
        downloader.Start(d => finished.TrySetResult(d), null, 10);
        return finished.Task.WaitAsync(TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task SingleDownloaderKeepsOnlyAFileWhoseMd5Matches()
    {
        using var server = new FileServer(new() { ["/a.bin"] = (data, 0), ["/chunked.bin"] = (data, 0) });
        var good = DownloadManager.DIR + "good.bin";
        var bad = DownloadManager.DIR + "bad.bin";
        var stopped = new SingleDownloader("stopped", server.url + "a.bin", DownloadManager.DIR + "stopped.bin", "");
        // Removed first so that the later File.Exists check reflects this run only.
        File.Delete(bad);

        Assert.Equal(State.Completed, (await Download(new SingleDownloader("good", server.url + "a.bin", good, Md5(data)))).CurrentState);
        Assert.Equal(data, File.ReadAllBytes(good));
        // The MD5 of a single zero byte differs from that of data, so the download must end in
        // ErrorMd5 and leave no file behind.
        Assert.Equal(State.ErrorMd5, (await Download(new SingleDownloader("bad", server.url + "a.bin", bad, Md5(new byte[1])))).CurrentState);
        Assert.False(File.Exists(bad));
        Assert.Equal(State.Completed, (await Download(new SingleDownloader("chunked", server.url + "chunked.bin", good, ""))).CurrentState);
        Assert.Equal(data, File.ReadAllBytes(good));

        // Paused right after starting and stopped 300 ms later: the finish callback is still
        // expected to fire, with state Idle and no file at Dst.
        var stop = Download(stopped);
        stopped.Pause();
        await Task.Delay(300);
        stopped.Stop();
        Assert.Equal(State.Idle, (await stop).CurrentState);
        Assert.False(File.Exists(stopped.Dst));
    }

    [Fact]
    public async Task MultiDownloaderResumesAfterPauseAndFinishesOnceAfterAll()
    {
        // two.bin is the reversed data and answers only after 1500 ms, so the group is still busy
        // after one.bin is done.
        using var server = new FileServer(new() { ["/one.bin"] = (data, 0), ["/two.bin"] = (data.Reverse().ToArray(), 1500) });
        File.Delete(DownloadManager.DIR + "one.bin");
        File.Delete(DownloadManager.DIR + "two.bin");
        var group = new MultiDownloader("group", server.url + "one.bin," + server.url + "two.bin");
        var finishes = 0;
        var finished = new TaskCompletionSource<bool>();
        // Counts its calls and records whether two.bin already exists, which shows that the group
        // finishes only after its last file.
        group.Start(d => { finishes++; finished.TrySetResult(File.Exists(DownloadManager.DIR + "two.bin")); }, null, 10);
        group.Pause();

        Assert.Equal(State.Paused, group.CurrentState);
        await Task.Delay(500);
        Assert.False(finished.Task.IsCompleted);
        group.Continue();
        Assert.True(await finished.Task.WaitAsync(TimeSpan.FromSeconds(20)));
        // The extra wait gives a second callback time to arrive; finishes must stay 1.
        await Task.Delay(300);
        Assert.Equal(1, finishes);
        Assert.Equal(data, File.ReadAllBytes(DownloadManager.DIR + "one.bin"));

        // A run that is paused and then stopped; the final check of finishes shows neither its
        // callback nor the first one fired again.
        group.Start(d => finishes++, null, 10);
        group.Pause();
        await Task.Delay(300);
        group.Stop();
        await Task.Delay(300);
        var restarted = new TaskCompletionSource<bool>();
        group.Start(d => restarted.TrySetResult(File.Exists(DownloadManager.DIR + "two.bin")), null, 10);
        Assert.True(await restarted.Task.WaitAsync(TimeSpan.FromSeconds(20)));
        Assert.Equal(1, finishes);
    }

    [Fact]
    public void ResManagerLoadsPrefabsAndBundledObjects()
    {
        var weapon = ResManager.Instantiate("Weapons/weapon01") as GameObject;
        Assert.NotNull(weapon.transform.Find("Weapon/Camera_All"));
        // Find reaches the clone only, since the loaded asset is flagged as an asset and kept out
        // of the scene search.
        Assert.Same(weapon, GameObject.Find("weapon01(Clone)"));

        Directory.CreateDirectory(DownloadManager.DIR);
        // A placeholder bundle: a top-level obj with a MeshFilter, plus an unrelated other.
        File.WriteAllText(DownloadManager.DIR + "bundle", "obj MeshFilter\nother\n");
        MeshFilter loaded = null;
        ResManager.LoadAsync<MeshFilter>("r://bundle.obj", m => loaded = m);
        // Checked straight after the call, so the callback has already run before LoadAsync
        // returned.
        Assert.Equal("obj", loaded.name);
        GameObject copy = null;
        ResManager.InstantiateAsync("r://bundle.obj", o => copy = o as GameObject);
        Assert.Equal("obj(Clone)", copy.name);
    }

    private class Listener : ISceneListener
    {
        /// <summary>
        /// Keeps the order of the callbacks; stop records the level name in effect when loading
        /// ends.
        /// </summary>
        public readonly List<string> calls = new List<string>();

        public void OnStartLoading()
        {
            calls.Add("start");
        }

        public void OnProgressLoading(float progress)
        {
            calls.Add("progress " + progress);
        }

        public void OnStopLoading()
        {
            calls.Add("stop " + Application.loadedLevelName);
        }
    }

    [Fact]
    public void SceneManagerLoadsALevelAndTellsTheListener()
    {
        var listener = new Listener();
        SceneManager.Instance.LoadLevelAsync("Level2", new GameObject().AddComponent<MeshMerger>(), listener);
        Host.Frames(0.2f);

        Assert.Equal("start", listener.calls.First());
        Assert.Contains("progress 0.75", listener.calls);
        Assert.Equal("stop Level2", listener.calls.Last());
        Assert.Equal("Level2", SceneManager.Instance.CurrentSceneName());
        var second = new LoadPrefab();
        // Setting a param twice for the same scene keeps the second one.
        SceneManager.Instance.SetSceneParam("Level2", new LoadPrefab());
        SceneManager.Instance.SetSceneParam("Level2", second);
        Assert.Same(second, SceneManager.Instance.GetSceneParam("Level2"));
    }

    [Fact]
    public void PrefabHelperPlacesPrefabsAndMergesTheAllOnes()
    {
        var level = new GameObject("Level");
        ResManager.Load<GameObject>("Weapons/weapon01").GetComponentsInChildren<MeshFilter>()[0].mesh.vertices = new Vector3[3];
        var loadPrefab = new LoadPrefab();
        foreach (var (name, merge) in new[] { ("a", PrefabInfo.MergeType.All), ("b", PrefabInfo.MergeType.All), ("c", PrefabInfo.MergeType.None) })
        {
            loadPrefab.prefabs.Add(new PrefabInfo { path = "Weapons/weapon01", name = name, parentName = "Level", mergeType = merge });
        }
        PrefabHelper.LoadPrefab(loadPrefab);

        Assert.All(new[] { "a", "b", "c" }, name => Assert.Same(level.transform, GameObject.Find(name).transform.parent));
        Assert.Equal(6, GameObject.Find("Mesh Merger").GetComponent<MeshFilter>().mesh.vertices.Length);
        // a was merged, so its own body is hidden; c, with MergeType.None, keeps its body active.
        Assert.False(GameObject.Find("a").transform.Find("Weapon/Body").gameObject.activeSelf);
        Assert.True(GameObject.Find("c").transform.Find("Weapon/Body").gameObject.activeSelf);
    }
}
