/*
 * Finds scene objects by name through a lazily made shared instance, searching inactive objects
 * too.
 */
using System.Linq;
using UnityEngine;

namespace Jalrinor
{
    /// <summary>
    /// Looks scene objects up by name, hidden ones included.
    /// </summary>
    public class GameObjectPool
    {
        private static GameObjectPool instance;

        public static GameObjectPool Instance
        {
            get { return instance ?? (instance = new GameObjectPool()); }
        }

        public GameObject Find(string name)
        {
            // With duplicate names the first one in the returned array wins; no match gives null.
            return Object.FindObjectsOfType<GameObject>(true).FirstOrDefault(o => o.name == name);
        }

        public T FindComponent<T>(string name) where T : Component
        {
            var gameObject = Find(name);
            // A missing object gives null rather than throwing.
            return gameObject == null ? null : gameObject.GetComponent<T>();
        }
    }
}
