/*
 * Instantiates the prefabs listed by a LoadPrefab scene parameter, names them, parents them under
 * scene objects found by name, and can merge their meshes with MeshMerger. Prefabs marked All are
 * collected and merged together in one merger after the loop. Each prefab marked Alone gets its
 * own merger straight away, and None leaves the copy as it was instantiated.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalrinor.Res;

namespace Jalrinor.Scenes
{
    public class PrefabInfo
    {
        public string path;

        public string name;

        public string parentName;

        /// <summary>
        /// Without a setting a prefab is not merged.
        /// </summary>
        public MergeType mergeType = MergeType.None;

        public enum MergeType
        {
            None,
            All,
            Alone
        }
    }

    public class PrefabHelper
    {
        public static void LoadPrefab(LoadPrefab loadPrefab)
        {
            if (loadPrefab != null)
            {
                var meshList = new List<GameObject>();
                var prefabList = loadPrefab.GetPrefabsToLoad();
                foreach (var prefab in prefabList)
                {
                    // The path must name a GameObject, and parentName must match an active object:
                    // GameObject.Find skips inactive ones, and parent.transform is read without a
                    // check.
                    var newPrefab = ResManager.Instantiate(prefab.path) as GameObject;
                    newPrefab.name = prefab.name;
                    var parent = GameObject.Find(prefab.parentName);
                    newPrefab.transform.parent = parent.transform;

                    switch (prefab.mergeType)
                    {
                        case PrefabInfo.MergeType.None:
                            break;
                        case PrefabInfo.MergeType.All:
                            meshList.Add(newPrefab);
                            break;
                        case PrefabInfo.MergeType.Alone:
                            MergeObject(newPrefab);
                            break;
                    }
                }

                if (meshList.Count > 0)
                {
                    MergeObject(meshList);
                }
            }
        }

        /// <summary>
        /// Nothing happens unless the parameter stored for this scene is a LoadPrefab.
        /// </summary>
        public static void LoadPrefab(SceneManager sceneManager, string sceneName)
        {
            var sceneParam = sceneManager.GetSceneParam(sceneName);
            if (sceneParam is LoadPrefab)
            {
                LoadPrefab(sceneParam as LoadPrefab);
            }
        }

        /// <summary>
        /// Each call creates a new "Mesh Merger" GameObject, which is left in the scene unused when
        /// no MeshFilter is found.
        /// </summary>
        public static void MergeObject(List<GameObject> objectsToMerge)
        {
            Dev.Log.D("MergeObject list");
            var meshMerger = new GameObject("Mesh Merger").AddComponent<MeshMerger>();

            var meshFilters = new List<MeshFilter>();
            foreach (var gameObject in objectsToMerge)
            {
                // Collects filters from each object and its active children; inactive children are
                // skipped by the default GetComponentsInChildren.
                var objMeshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
                meshFilters.AddRange(objMeshFilters);
            }

            if (meshFilters.Count > 0)
            {
                meshMerger.meshFilters = meshFilters;
                meshMerger.Merge();
            }
        }

        public static void MergeObject(GameObject objectToMerge)
        {
            Dev.Log.D("MergeObject");
            var meshMerger = new GameObject("Mesh Merger").AddComponent<MeshMerger>();

            var meshFilters = new List<MeshFilter>();
            var objMeshFilters = objectToMerge.GetComponentsInChildren<MeshFilter>();
            meshFilters.AddRange(objMeshFilters);

            if (meshFilters.Count > 0)
            {
                meshMerger.meshFilters = meshFilters;
                meshMerger.Merge();
            }
        }
    }
}
