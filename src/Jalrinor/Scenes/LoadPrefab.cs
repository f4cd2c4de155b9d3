using System.Collections.Generic;

namespace Jalrinor.Scenes
{
    /// <summary>
    /// A scene's parameter listing the prefabs that PrefabHelper puts into it.
    /// </summary>
    public class LoadPrefab : SceneParam
    {
        public List<PrefabInfo> prefabs = new List<PrefabInfo>();

        public List<PrefabInfo> GetPrefabsToLoad()
        {
            return prefabs;
        }
    }
}
