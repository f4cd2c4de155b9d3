/*
 * A lazily created singleton over Unity's legacy Application level API, plus a table of parameters
 * keyed by scene name. The async loads run as a coroutine on a MonoBehaviour the caller supplies.
 * That coroutine polls the AsyncOperation each frame and reports start, progress and stop to an
 * optional listener; exceptions from the listener are logged and swallowed so loading goes on. The
 * two-name overloads load the first level and only record the second in targetLevelName; nothing
 * here loads it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Jalrinor.Scenes
{
    public class SceneManager
    {
        public string targetLevelName;
        protected AsyncOperation asyncOperation;
        /// <summary>
        /// One SceneParam per scene name, filled by SetSceneParam and read by GetSceneParam.
        /// </summary>
        protected Hashtable sceneParams = new Hashtable();
        private static SceneManager sSceneManager;

        public static SceneManager Instance
        {
            get
            {
                if (sSceneManager == null)
                {
                    sSceneManager = new SceneManager();
                }
                return sSceneManager;
            }
        }

        public SceneManager()
        {
        }

        public int CurrentScene()
        {
            return Application.loadedLevel;
        }

        public string CurrentSceneName()
        {
            return Application.loadedLevelName;
        }

        public SceneParam GetSceneParam(string sceneName)
        {
            if (sceneParams.ContainsKey(sceneName))
            {
                return sceneParams[sceneName] as SceneParam;
            }
            return null;
        }

        /// <summary>
        /// This load is not tracked, so Async and the listener are unaware of it.
        /// </summary>
        public void LoadLevel(string loadingLevelName, string targetLevelName)
        {
            this.targetLevelName = targetLevelName;
            Application.LoadLevelAsync(loadingLevelName);
        }

        public void LoadLevelAddive(string levelName)
        {
            Application.LoadLevelAdditive(levelName);
        }

        public void LoadLevelAsync(string levelName, MonoBehaviour monoBehaviour)
        {
            LoadLevelAsync(levelName, monoBehaviour, null);
        }

        public void LoadLevelAsync(string loadingLevelName, string targetLevelName, MonoBehaviour monoBehaviour)
        {
            LoadLevelAsync(loadingLevelName, targetLevelName, monoBehaviour, null);
        }

        /// <summary>
        /// Unity stops a coroutine when its host GameObject is destroyed, so the host must survive
        /// the level change for the loop to reach OnStopLoading.
        /// </summary>
        public void LoadLevelAsync(string levelName, MonoBehaviour monoBehaviour, ISceneListener sceneListener)
        {
            monoBehaviour.StartCoroutine(LoadLevelAsyncC(levelName, sceneListener));
        }

        public void LoadLevelAsync(string loadingLevelName, string targetLevelName, MonoBehaviour monoBehaviour, ISceneListener sceneListener)
        {
            this.targetLevelName = targetLevelName;
            monoBehaviour.StartCoroutine(LoadLevelAsyncC(loadingLevelName, sceneListener));
        }

        public IEnumerator LoadLevelAsyncC(string levelName, ISceneListener sceneListener)
        {
            try
            {
                if (sceneListener != null)
                {
                    sceneListener.OnStartLoading();
                }
            }
            catch (Exception e)
            {
                Dev.Log.E(e);
            }

            asyncOperation = Application.LoadLevelAsync(levelName);
            // Waits one frame per pass while the operation or any level load is still running. The
            // progress passed to the listener comes from AsyncOperation.progress, between 0 and 1.
            while (!asyncOperation.isDone || Application.isLoadingLevel)
            {
                try
                {
                    if (sceneListener != null)
                    {
                        sceneListener.OnProgressLoading(asyncOperation.progress);
                    }
                }
                catch (Exception e)
                {
                    Dev.Log.E(e);
                }

                yield return 0;
            }

            try
            {
                if (sceneListener != null)
                {
                    sceneListener.OnStopLoading();
                }
            }
            catch (Exception e)
            {
                Dev.Log.E(e);
            }
        }

        /// <summary>
        /// A later call replaces the earlier entry for the same scene. A null param is stored, and
        /// GetSceneParam then returns null.
        /// </summary>
        public void SetSceneParam(string sceneName, SceneParam sceneParam)
        {
            if (sceneParams.ContainsKey(sceneName))
            {
                sceneParams.Remove(sceneName);
            }
            sceneParams.Add(sceneName, sceneParam);
        }

        /// <summary>
        /// The operation started by the last LoadLevelAsyncC, or null before any such load.
        /// </summary>
        public AsyncOperation Async
        {
            get
            {
                return asyncOperation;
            }
        }
    }
}
