using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Jalrinor.Res
{
    public class ResManager
    {

        public const string PREFIX_LOCAL = "l://";
        public const string PREFIX_REMOTE = "r://";
        
        public ResManager() { }

        public static Object Instantiate(string path)
        {
            return MonoBehaviour.Instantiate(Load(path));
        }

        public static T Instantiate<T>(string path) where T : Object
        {
            return MonoBehaviour.Instantiate(Load(path)) as T;
        }

		/// <summary>
		/// When nothing loads, onLoaded is never called. The local loader already skips null, so no
		/// callback arrives at all.
		/// </summary>
		public static void InstantiateAsync(string path, Action<Object> onLoaded)
		{
			ResManager.LoadAsync(path, (obj) => {
				if(obj != null)
				{
					var newObj = MonoBehaviour.Instantiate(obj);
					if(onLoaded != null)
					{
						onLoaded(newObj);
					}
				}
			});
		}

		public static void InstantiateAsync<T>(string path, Action<T> onLoaded) where T : Object
		{
			ResManager.LoadAsync<T>(path, (obj) => {
				if(obj != null)
				{
					var newObj = MonoBehaviour.Instantiate(obj);
					if(onLoaded != null)
					{
						// Instantiate returns a copy of the same type as the loaded T, so this
						// cast keeps it as that T.
						onLoaded(newObj as T);
					}
				}
			});
		}

        public static T InstantiateComponent<T>(string path) where T : Component
        {
            return InstantiateComponent<T>(Load<GameObject>(path));
        }

        /// <summary>
        /// The copy is placed under the original's parent and then given the original's world
        /// position and rotation. The method returns null when the copy has no T.
        /// </summary>
        public static T InstantiateComponent<T>(GameObject orig) where T : Component
        {
            var obj = MonoBehaviour.Instantiate(orig) as GameObject;
            obj.transform.parent = orig.transform.parent;
            obj.transform.position = orig.transform.position;
            obj.transform.rotation = orig.transform.rotation;

            return obj.GetComponent<T>();
        }

        public static Component InstantiateComponent(string path, Type type)
        {
            return InstantiateComponent(Load<GameObject>(path), type);
        }

        public static Component InstantiateComponent(GameObject orig, Type type)
        {
            var obj = MonoBehaviour.Instantiate(orig) as GameObject;
            obj.transform.parent = orig.transform.parent;
            obj.transform.position = orig.transform.position;
            obj.transform.rotation = orig.transform.rotation;

            return obj.GetComponent(type);
        }

        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            // Returns null when the asset is missing or is not a T.
            return Resources.Load(path) as T;
        }

        public static Object Load(string path)
        {
            return Resources.Load(path);
        }

		public static void LoadAsync<T>(string path, Action<T> onLoaded) where T : UnityEngine.Object
		{
			var loader = NewObjectLoader(path);
			loader.Load<T>(onLoaded);
		}
		
		public static void LoadAsync(string path, Action<UnityEngine.Object> onLoaded)
		{
			var loader = NewObjectLoader(path);
			loader.Load<UnityEngine.Object>(onLoaded);
		}

        /// <summary>
        /// Returns the component on the prefab asset itself, not on a copy in the scene.
        /// </summary>
        public static T LoadComponent<T>(string path) where T : Component
        {
            var obj = Resources.Load(path) as GameObject;
            if (obj != null)
            {
                return obj.GetComponent<T>();
            }
            return null;
        }

        public static AbsObjectLoader NewObjectLoader(string path)
        {
            // Contains, not StartsWith, so the prefix anywhere in the path selects the remote
            // loader, and Replace then removes every occurrence of it.
            if (path.Contains(PREFIX_REMOTE))
            {
                return new RemoteObjectLoader(path);
            }
            return new LocalObjectLoader(path);
        }

        public static void Unload(UnityEngine.Object assetToUnload)
        {
            Resources.UnloadAsset(assetToUnload);
        }

        public static void UnloadUnusedAssets()
        {
            Resources.UnloadUnusedAssets();
        }

		public abstract class AbsObjectLoader{ 
			public string path;
			public abstract void Load<T>(Action<T> onLoaded) where T : UnityEngine.Object;
			
			public AbsObjectLoader(){
			}
			
			public AbsObjectLoader (string path) {
				this.path = path;
			}
		}
		
		public class LocalObjectLoader : AbsObjectLoader{
			public LocalObjectLoader (string path) : base (path) {
				this.path = path.Replace (PREFIX_LOCAL, string.Empty);
			}
			
			public override void Load<T>(Action<T> onLoaded){
				var res = Resources.Load (path);
				if (res != null) {
					// The direct cast throws InvalidCastException when the asset is not a T,
					// unlike the "as" casts in Load<T>.
					onLoaded((T)res);
				}
			}	
		}

        public class RemoteObjectLoader : AbsObjectLoader
        {
            public string assetBundleName,objName;
            public RemoteObjectLoader(string path) : base(path)
            {
				var names = path.Replace (PREFIX_REMOTE, string.Empty).Split ('.');
				this.assetBundleName = names [0];
				this.objName = names [1];
            }

            public override void Load<T>(Action<T> onLoaded)
            {
				AssetBundleLoader.Instance.LoadByName<T>(assetBundleName,delegate (AssetBundleEvent assetBundleEvent, AssetBundleData assetBundleData) {
					if(assetBundleData != null){
						// The object is looked up by name in the bundle that AssetBundleLoader
						// delivered.
						var obj = assetBundleData.assetBundle.Load(objName);
						if(obj != null && obj is GameObject){
							// Only GameObjects are passed on: as themselves when T is GameObject or
							// Object, else as their T component, which is null when missing.
							onLoaded(obj is T ? obj as T : (obj as GameObject).GetComponent(typeof(T))as T);
						}
					}
				});
            }
        }
    }
}
