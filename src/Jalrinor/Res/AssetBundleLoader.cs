/*
 * Opens asset bundles from the download folder through a lazily made shared instance and reports
 * the outcome to a callback.
 */
using System;
using Jalrinor.Net;
using UnityEngine;

namespace Jalrinor.Res
{
    public enum AssetBundleEvent
    {
        Loaded,
        Failed
    }

    public class AssetBundleData
    {
        public AssetBundle assetBundle;
    }

    public class AssetBundleLoader
    {
        private static AssetBundleLoader instance;

        public static AssetBundleLoader Instance
        {
            get { return instance ?? (instance = new AssetBundleLoader()); }
        }

        /// <summary>
        /// Opens the bundle that the downloaders put into DownloadManager.DIR; a missing bundle
        /// calls back Failed with null data.
        /// </summary>
        public void LoadByName<T>(string bundleName, Action<AssetBundleEvent, AssetBundleData> onLoaded)
        {
            // The path is joined by plain concatenation, relying on DownloadManager.DIR ending in
            // a separator.
            var assetBundle = AssetBundle.CreateFromFile(DownloadManager.DIR + bundleName);
            if (assetBundle == null)
            {
                onLoaded(AssetBundleEvent.Failed, null);
            }
            else
            {
                // The callback runs before LoadByName returns, on both paths.
                onLoaded(AssetBundleEvent.Loaded, new AssetBundleData { assetBundle = assetBundle });
            }
        }
    }
}
