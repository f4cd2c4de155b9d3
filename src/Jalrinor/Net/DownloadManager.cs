using System;
using System.IO;
using UnityEngine;

namespace Jalrinor.Net
{
    public class DownloadManager
    {
        /// <summary>
        /// Where downloads without a destination go, ending in a separator.
        /// </summary>
        public static readonly string DIR = Path.Combine(Application.persistentDataPath, "Download") + Path.DirectorySeparatorChar;

        public static string GetFileNameWithExt(string url)
        {
            return Path.GetFileName(new Uri(url).AbsolutePath);
        }
    }
}
