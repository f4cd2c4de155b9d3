// Stand-in for the Unity engine's scene objects: only the members this project calls, so that its
// code runs outside Unity. Engine.Update plays the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Clones a GameObject (or a component's GameObject) with its children and components; the
        /// clone's behaviours are woken as Unity does.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var component = original as Component;
            var clone = Clone(component != null ? component.gameObject : (GameObject)original, null);
            clone.name += "(Clone)";
            // Unity runs Awake only on behaviours whose object is active; this stub calls it on
            // every MonoBehaviour in the clone, inactive ones included.
            foreach (var behaviour in clone.GetComponentsInChildren<MonoBehaviour>())
            {
                behaviour.Call("Awake");
            }
            return component != null ? clone.GetComponent(component.GetType()) : clone;
        }

        private static GameObject Clone(GameObject original, Transform parent)
        {
            var clone = new GameObject(original.name);
            clone.SetActive(original.activeSelf);
            clone.transform.parent = parent;
            clone.transform.position = original.transform.position;
            clone.transform.rotation = original.transform.rotation;
            foreach (var component in original.components)
            {
                clone.components.Add(component.CloneTo(clone));
            }
            foreach (var child in original.transform.children)
            {
                Clone(child.gameObject, clone.transform);
            }
            return clone;
        }

        public static void Destroy(Object obj)
        {
            var gameObject = obj as GameObject;
            // Unity defers destruction to the end of the frame and also destroys components; here
            // only a GameObject is handled, and it and its descendants leave the scene list at
            // once.
            Engine.objects.RemoveAll(o => o.transform.IsChildOf(gameObject.transform));
            gameObject.transform.parent = null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false).FirstOrDefault();
        }

        /// <summary>
        /// Scene objects and their components; assets loaded from Resources are not in the scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return Engine.objects.Where(o => !o.isAsset && (includeInactive || o.activeInHierarchy))
                .SelectMany(o => o.components.Prepend<Object>(o)).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            activeSelf = true;
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; }

        public bool active
        {
            get { return activeSelf; }
        }

        internal bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public void SetActiveRecursively(bool value)
        {
            SetActive(value);
            foreach (var child in transform.children)
            {
                child.gameObject.SetActiveRecursively(value);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (!isAsset && component is MonoBehaviour)
            {
                ((MonoBehaviour)component).Call("Awake");
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            // Unity's parameterless GetComponentsInChildren skips inactive children; this stub
            // gathers from the whole subtree regardless of active state, the object's own
            // components first.
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public static GameObject Find(string name)
        {
            return FindObjectsOfType<GameObject>(false).FirstOrDefault(o => o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal Component CloneTo(GameObject owner)
        {
            var clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            var behaviour = clone as MonoBehaviour;
            if (behaviour != null)
            {
                behaviour.started = false;
            }
            return clone;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield now, then one step a frame; whatever it yields
        /// waits one frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.coroutines.Add(routine);
            }
        }

        /// <summary>
        /// Calls the named message (Awake, Start, Update) as Unity does, private ones included.
        /// </summary>
        internal void Call(string message)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Positions are world positions; moving a transform moves its children with it.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 worldPosition;

        /// <summary>
        /// Unlike Unity's rotation, this is a plain field: setting it neither turns nor moves the
        /// children.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get { return worldPosition; }
            set
            {
                var delta = value - worldPosition;
                worldPosition = value;
                foreach (var child in children)
                {
                    child.position += delta;
                }
            }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
            }
        }

        /// <summary>
        /// Finds a descendant by a path of child names such as "Weapon/Camera_All".
        /// </summary>
        public Transform Find(string path)
        {
            var found = this;
            foreach (var childName in path.Split('/'))
            {
                found = found == null ? null : found.children.FirstOrDefault(c => c.name == childName);
            }
            return found;
        }

        public bool IsChildOf(Transform ancestor)
        {
            return this == ancestor || (parent != null && parent.IsChildOf(ancestor));
        }
    }
}
