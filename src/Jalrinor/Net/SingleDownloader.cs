/*
 * Downloads one URL to a local path on a BackgroundWorker. Data is written to Dst + ".tmp", and
 * that file replaces Dst only if the optional MD5 check passes. Start wires the worker's three
 * handlers: the work handler streams the response in 1024-byte reads, the progress handler turns
 * the integer percent into a 0–1 Progress, and the completed handler settles the final state and
 * calls onFinish. CurrentState is shared between the caller's thread and the worker: Pause and
 * Continue only change it, and the read loop checks it on every pass. Stop aborts the request and
 * asks the worker to cancel.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Jalrinor.Net
{
    public class SingleDownloader : IDownloader
    {
        /// <summary>
        /// Bytes written to the temporary file so far in the current run.
        /// </summary>
        public long CurrentSize { get; set; }

        public State CurrentState { get; set; }

        public string Dst { get; set; }

        public string Error { get; set; }

        public string Id { get; set; }

        public string Md5 { get; set; }

        public float Progress { get; set; }

        public string Src { get; set; }

        /// <summary>
        /// -1 means the length is unknown: before a response, or when the server sends no
        /// Content-Length, until the stream ends.
        /// </summary>
        public long TotalSize { get; set; }

        private const int sBufferSize = 1024;
        /// <summary>
        /// In seconds; Start passes a value through, and OnDoDownloadWork multiplies it by 1000.
        /// </summary>
        private const int sDefaultTimeout = 10;
        private const string TMP = ".tmp";
        /// <summary>
        /// One buffer reused for every read; each write uses only as many bytes as the last read
        /// returned.
        /// </summary>
        private byte[] bytes;
        private BackgroundWorker downloadWorker;
        private System.Action<IDownloader> onFinish;
        private System.Action<IDownloader> onProgress;
        private int timeout = sDefaultTimeout;
        private WebRequest webRequest;
        private WebResponse webResponse;

        public SingleDownloader(string id, string src, string dst, string md5)
        {
            Id = id;
            Src = src;
            Dst = dst;
            Md5 = md5;
            CurrentState = State.Idle;
            Error = string.Empty;
            Progress = 0;
            bytes = new byte[sBufferSize];
            TotalSize = -1;
            CurrentSize = 0;
        }

        public void Continue()
        {
            if (CurrentState == State.Paused)
            {
                CurrentState = State.Downloading;
            }
        }

        /// <summary>
        /// Two SingleDownloaders are equal when their Ids are equal; GetHashCode uses the same Id,
        /// so they agree in hashed collections.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SingleDownloader)
            {
                return Id.Equals(((SingleDownloader)obj).Id);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Returns the hash as lowercase hex, two characters per byte, 32 characters in all, or
        /// null if the file cannot be opened or read.
        /// </summary>
        public static string GetMd5Hash(string path)
        {
            try
            {
                FileStream file = new FileStream(path, FileMode.Open);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool IsMatchMd5()
        {
            return IsMatchMd5(Dst);
        }

        /// <summary>
        /// An empty expected Md5 matches any path, even a missing file. Otherwise the culture-aware
        /// CompareTo must return 0 against lowercase hex, so an expected value written in uppercase
        /// does not match.
        /// </summary>
        public bool IsMatchMd5(string path)
        {
            if (string.IsNullOrEmpty(Md5))
            {
                return true;
            }
            var md5 = GetMd5Hash(path);
            if (string.IsNullOrEmpty(md5))
            {
                return false;
            }
            return Md5.CompareTo(md5) == 0;
        }

        /// <summary>
        /// Runs on the worker thread. The outer try turns any failure outside the read loop into
        /// the Error state.
        /// </summary>
        public void OnDoDownloadWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            try
            {
                // 若不存在则创建文件夹
                try
                {
                    // Preparation failures are swallowed and the download goes on. With no Md5
                    // set, an existing Dst never equals it, so the old file is deleted before
                    // every download.
                    if (!Directory.Exists(Path.GetDirectoryName(Dst)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Dst));
                    }
                    if (File.Exists(Dst) && !GetMd5Hash(Dst).Equals(Md5))
                    {
                        File.Delete(Dst);
                    }
                    if (File.Exists(Dst + TMP))
                    {
                        File.Delete(Dst + TMP);
                    }
                }
                catch (Exception)
                {
                }
                // 生成HTTPWebRequest用于下载文件
                webRequest = WebRequest.Create(Src);
                // Seconds to milliseconds; for example, 30 becomes 30000.
                webRequest.Timeout = timeout * 1000;
                webResponse = webRequest.GetResponse();

                Stream responseStream = webResponse.GetResponseStream();
                // FileMode.Create truncates any temporary file that survived the deletion above.
                FileStream fileStream = new FileStream(Dst + TMP, FileMode.Create);
                try
                {
                    // ContentLength is -1 when the server sends no length, which keeps the loop
                    // running until the stream ends.
                    TotalSize = webResponse.ContentLength;
                    CurrentSize = 0;
                    var progress = 0;
                    // Loops until ContentLength bytes arrive, or with no ContentLength until the
                    // stream ends. While Paused the loop spins without reading, and only
                    // cancellation ends it.
                    while (TotalSize < 0 || CurrentSize < TotalSize)
                    {
                        if (worker.CancellationPending)
                        {
                            // 通过取消按钮退出下载
                            e.Cancel = true;
                            break;
                        }

                        if (CurrentState == State.Downloading)
                        {
                            // A read may return fewer than 1024 bytes; only the count returned is
                            // written and added.
                            var tempLength = responseStream.Read(bytes, 0, sBufferSize);
                            if (tempLength == 0)
                            {
                                // With a known length, an early close goes to the catch below as
                                // Error. With an unknown length, setting TotalSize to CurrentSize
                                // ends the loop after this pass, and writing zero bytes changes
                                // nothing.
                                if (TotalSize >= 0)
                                {
                                    throw new IOException("Connection closed after " + CurrentSize + " of " + TotalSize + " bytes");
                                }
                                TotalSize = CurrentSize;
                            }
                            fileStream.Write(bytes, 0, tempLength);
                            CurrentSize += tempLength;

                            if (TotalSize > 0)
                            {
                                // For example, 512 of 2048 bytes gives 25. With an unknown length
                                // the percent stays 0 until the final pass sets TotalSize, when it
                                // becomes 100.
                                progress = (int)(CurrentSize * 100 / TotalSize);
                            }
                            worker.ReportProgress(progress);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only failures in the read and write loop arrive here; opening the response
                    // or the file fails into the outer catch.
                    Dev.Log.E(ex.ToString());
                    Error = ex.ToString();
                    CurrentState = State.Error;
                }
                // 回收资源
                finally
                {
                    // The streams are closed first because the temporary file is deleted or moved
                    // next, while the file stream still holds it open.
                    fileStream.Close();
                    responseStream.Close();
                    webResponse.Close();
                    // A partial file left by an error or cancellation is dropped; a whole one is
                    // kept only when its checksum matches.
                    if (e.Cancel || CurrentState == State.Error)
                    {
                        File.Delete(Dst + TMP);
                    }
                    else if (!IsMatchMd5(Dst + TMP))
                    {
                        CurrentState = State.ErrorMd5;
                        File.Delete(Dst + TMP);
                    }
                    else
                    {
                        // Any existing Dst is removed so the move can take its place.
                        if (File.Exists(Dst))
                        {
                            File.Delete(Dst);
                        }
                        File.Move(Dst + TMP, Dst);
                    }
                }
            }
            catch (Exception ex)
            {
                // Also catches exceptions thrown from the finally block above, such as a failed
                // move, so they still end in Error.
                Dev.Log.E(ex.ToString());
                Error = ex.ToString();
                CurrentState = State.Error;
                File.Delete(Dst + TMP);
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
        }

        /// <summary>
        /// Runs on the thread that started the worker. The final Dst is re-checked, so a mismatch
        /// overrides Completed with ErrorMd5; a cancelled download keeps the state Stop gave it.
        /// </summary>
        public void OnDownloadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!IsMatchMd5())
            {
                CurrentState = State.ErrorMd5;
            }
            else if (CurrentState != State.Error && !e.Cancelled)
            {
                CurrentState = State.Completed;
            }
            Dev.Log.D("done:" + Src + ":" + CurrentState);
            if (onFinish != null)
            {
                // When a MultiDownloader started this child, this callback is the group's
                // OnChildFinish, which reads the CurrentState set just above.
                onFinish(this);
            }
        }

        public void OnDownloadProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Turns the worker's 0–100 percent into 0–1; for example, 25 becomes 0.25.
            Progress = e.ProgressPercentage * 0.01f;

            if (onProgress != null)
            {
                onProgress(this);
            }
        }

        public void Pause()
        {
            if (CurrentState == State.Downloading)
            {
                CurrentState = State.Paused;
            }
        }

        /// <summary>
        /// The timeout is in seconds; it is later multiplied by 1000.
        /// </summary>
        public void Start(System.Action<IDownloader> onFinish, System.Action<IDownloader> onProgress, int timeout = sDefaultTimeout)
        {
            // The private overload stores the callbacks again, and it ignores the call while a
            // download is running or paused.
            this.onFinish = onFinish;
            this.onProgress = onProgress;
            Start(Src, Dst, Md5, onFinish, onProgress, timeout);
        }

        private void Start(string src, string dst, string md5, System.Action<IDownloader> onFinish, System.Action<IDownloader> onProgress, int timeout = sDefaultTimeout)
        {
            if (CurrentState != State.Downloading && CurrentState != State.Paused)
            {
                Src = src;
                Dst = dst;
                Md5 = md5;
                this.onFinish = onFinish;
                this.onProgress = onProgress;
                this.timeout = timeout;

                // A new worker is made for each run, so handlers left on a previous worker stay on
                // that worker.
                downloadWorker = new BackgroundWorker();
                CurrentState = State.Downloading;
                downloadWorker.DoWork += OnDoDownloadWork;
                downloadWorker.ProgressChanged += OnDownloadProgressChanged;
                downloadWorker.RunWorkerCompleted += OnDownloadCompleted;
                downloadWorker.WorkerReportsProgress = true;
                downloadWorker.WorkerSupportsCancellation = true;
                // DoWork runs on a pool thread. Progress and completion events come back on the
                // thread's synchronization context, if it has one.
                downloadWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The cancelled worker still finishes and runs OnDownloadCompleted, so onFinish still
        /// fires after Stop, usually with state Idle.
        /// </summary>
        public void Stop()
        {
            if (CurrentState == State.Downloading || CurrentState == State.Paused)
            {
                if (webRequest != null)
                {
                    // Aborting ends a GetResponse or read that is blocked on the network, so the
                    // worker can see the cancellation.
                    webRequest.Abort();
                    webRequest = null;
                }

                if (downloadWorker != null)
                {
                    downloadWorker.CancelAsync();
                    downloadWorker = null;
                }
                CurrentState = State.Idle;
            }
            // Progress is reset even when nothing was running.
            Progress = 0;
        }
    }
}
