/*
 * Declares the contract for one download: source, destination, sizes, progress, checksum and a
 * State, with Start taking finish and progress callbacks plus a timeout, and Pause, Continue and
 * Stop steering it.
 */
namespace Jalrinor.Net
{
    public enum State
    {
        Idle,
        Downloading,
        Paused,
        Completed,
        Error,
        ErrorMd5
    }

    public interface IDownloader
    {
        long CurrentSize { get; set; }

        State CurrentState { get; set; }

        string Dst { get; set; }

        string Error { get; set; }

        string Id { get; set; }

        string Md5 { get; set; }

        float Progress { get; set; }

        string Src { get; set; }

        long TotalSize { get; set; }

        void Continue();

        void Pause();

        void Start(System.Action<IDownloader> onFinish, System.Action<IDownloader> onProgress, int timeout);

        void Stop();
    }
}
