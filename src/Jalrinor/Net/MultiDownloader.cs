/*
 * Groups several downloads under one id and presents them to callers as a single IDownloader. Each
 * child is a SingleDownloader, built either from MultiInfo records or from comma-separated
 * strings. Start gives every child the group's OnChildFinish and OnChildProgress, so each child
 * event passes through the group, and the caller's callbacks receive the group rather than the
 * child. Sizes and progress are summed from the children on every read, and their setters discard
 * any value. Pause, Continue and Stop first check the group's own state and then forward the call
 * to each child.
 */
using System.Collections.Generic;

namespace Jalrinor.Net
{
    public class MultiDownloader : IDownloader
    {
        public string Dst { get; set; }

        public string Error { get; set; }

        public string Id { get; set; }

        public string Md5 { get; set; }

        public string Src { get; set; }

        /// <summary>
        /// Fixed at construction. The list is also the lock object that OnChildFinish uses for its
        /// check-and-set of CurrentState.
        /// </summary>
        private List<IDownloader> downloaders;
        /// <summary>
        /// Stored by Start and called with this group, so a callback reads the summed sizes and
        /// never sees the child.
        /// </summary>
        private System.Action<IDownloader> onFinish;
        private System.Action<IDownloader> onProgress;
        public State CurrentState { get; set; }

        /// <summary>
        /// Sum of the children's written bytes, read live; for example, children at 100 and 250
        /// bytes give 350.
        /// </summary>
        public long CurrentSize
        {
            get
            {
                long total = 0;
                for (int i = 0; i < downloaders.Count; i++)
                {
                    total += downloaders[i].CurrentSize;
                }
                return total;
            }
            set
            {
            }
        }

        public float Progress
        {
            // Float division of summed bytes by summed totals; for example, 300 of 1200 gives
            // 0.25. With no children this is 0f / 0, which is NaN in float arithmetic.
            get { return CurrentSize * 1.0f / TotalSize; }
            set
            {
            }
        }

        /// <summary>
        /// Each child starts with TotalSize -1 and keeps -1 when the server sends no length, so
        /// before any response two children sum to -2. The total is meaningful only once every
        /// child knows its length.
        /// </summary>
        public long TotalSize
        {
            get
            {
                long total = 0;
                for (int i = 0; i < downloaders.Count; i++)
                {
                    total += downloaders[i].TotalSize;
                }
                return total;
            }
            set
            {
            }
        }

        /// <summary>
        /// Each record becomes one child with the record's own id. MultiInfo has already replaced
        /// an empty dst with a default path.
        /// </summary>
        public MultiDownloader(string id, params MultiInfo[] infos)
        {
            Id = id;

            downloaders = new List<IDownloader>();
            for (var i = 0; i < infos.Length; i++)
            {
                var info = infos[i];
                var d = new SingleDownloader(info.id, info.src, info.dst, info.md5);
                downloaders.Add(d);
            }
        }

        /// <summary>
        /// Child ids are ids plus the index, so "pack" gives "pack0", "pack1" and so on. A dst or
        /// md5 list shorter than srcs reuses its last entry: srcs "a,b,c" with dsts "x,y" gives x,
        /// y, y. The default "" splits to one empty entry, so every child gets an empty dst and
        /// MultiInfo derives a path from its src; an empty md5 makes the child skip its checksum
        /// check.
        /// </summary>
        public MultiDownloader(string ids, string srcs, string dsts = "", string md5s = "")
        {
            Id = ids;
            var srcList = srcs.Split(',');
            var dstList = dsts.Split(',');
            var md5sList = md5s.Split(',');

            downloaders = new List<IDownloader>();
            for (var i = 0; i < srcList.Length; i++)
            {
                // 为每个id细分
                var tmpId = ids + i;

                // 针对src
                var tmpSrc = srcList[i];

                // 针对dst,判断次数
                var tmpDst = dstList[i < dstList.Length - 1 ? i : dstList.Length - 1];

                // 针对md5,判断次数
                var tmpMd5 = md5sList[i < md5sList.Length - 1 ? i : md5sList.Length - 1];

                // 组合MultiInfro
                var info = new MultiInfo(tmpId, tmpSrc, tmpDst, tmpMd5);

                // The MultiInfo is built only so its constructor can fill in the default dst
                // before the child is made.
                var d = new SingleDownloader(info.id, info.src, info.dst, info.md5);
                downloaders.Add(d);
            }
        }

        /// <summary>
        /// Children are resumed only when this group's own state is Paused, as Pause leaves it.
        /// </summary>
        public void Continue()
        {
            if (CurrentState == State.Paused)
            {
                CurrentState = State.Downloading;
                for (int i = 0; i < downloaders.Count; i++)
                {
                    downloaders[i].Continue();
                }
            }
        }

        /// <summary>
        /// Runs once per child; onFinish for the group fires only when the last child reaches
        /// Completed, Error or ErrorMd5. Two children ending close together can each see all states
        /// final, so only the first of them marks the group Completed and fires.
        /// </summary>
        private void OnChildFinish(IDownloader downloader)
        {
            // 判断是否有下载未结束
            // 有下载未结束不调用onFinish
            // 所有下载已结束,调用onFinish
            var finish = true;
            for (int i = 0; i < downloaders.Count; i++)
            {
                finish &= downloaders[i].CurrentState == State.Completed || downloaders[i].CurrentState == State.Error || downloaders[i].CurrentState == State.ErrorMd5;
            }

            lock (downloaders)
            {
                // Under the lock, a caller that finds the group already Completed drops out, so
                // the test and the set happen together. The group becomes Completed even when
                // children ended in Error or ErrorMd5, and the group's Error is not filled from
                // them.
                finish &= CurrentState != State.Completed;
                if (finish)
                {
                    CurrentState = State.Completed;
                }
            }

            if (finish && onFinish != null)
            {
                onFinish(this);
            }
        }

        /// <summary>
        /// Fires on every progress report from any child, so the caller should read the group's
        /// summed Progress rather than a per-child value.
        /// </summary>
        private void OnChildProgress(IDownloader downloader)
        {
            if (onProgress != null)
            {
                onProgress(this);
            }
        }

        public void Pause()
        {
            // Only a running group pauses; each child only flips its own state, and its read loop
            // idles without closing the connection.
            if (CurrentState == State.Downloading)
            {
                CurrentState = State.Paused;
                for (int i = 0; i < downloaders.Count; i++)
                {
                    downloaders[i].Pause();
                }
            }
        }

        /// <summary>
        /// The default of 30 seconds replaces each child's own default of 10, because the value is
        /// always passed down.
        /// </summary>
        public void Start(System.Action<IDownloader> onFinish, System.Action<IDownloader> onProgress, int timeout = 30)
        {
            // A running or paused group ignores Start, keeping its old callbacks. After Idle or
            // Completed, every child is restarted, including children that had already completed.
            if (CurrentState != State.Downloading && CurrentState != State.Paused)
            {
                this.onFinish = onFinish;
                this.onProgress = onProgress;
                CurrentState = State.Downloading;
                // 为每个downloader开启下载事件,当总事件是该事件的最后一次调用时,调用onFinish
                for (int i = 0; i < downloaders.Count; i++)
                {
                    downloaders[i].Start(OnChildFinish, OnChildProgress, timeout);
                }
            }
        }

        /// <summary>
        /// Stops every child and returns the group to Idle, so it can be started again.
        /// </summary>
        public void Stop()
        {
            // Children return to Idle, but each child's cancelled worker still reports through
            // OnChildFinish when it ends.
            if (CurrentState == State.Downloading || CurrentState == State.Paused)
            {
                for (int i = 0; i < downloaders.Count; i++)
                {
                    downloaders[i].Stop();
                }
                CurrentState = State.Idle;
            }
        }

        /// <summary>
        /// One child's settings; id, src, dst and md5 are passed unchanged to the SingleDownloader.
        /// </summary>
        public class MultiInfo
        {
            public string id, src, dst, md5;

            public MultiInfo(string id, string src, string dst, string md5)
            {
                this.id = id;
                this.src = src;
                this.dst = dst;
                this.md5 = md5;
                if (string.IsNullOrEmpty(dst))
                {
                    // An empty or null dst becomes DownloadManager.DIR followed by the file name
                    // taken from src.
                    this.dst = DownloadManager.DIR + DownloadManager.GetFileNameWithExt(src);
                }
            }
        }
    }
}
