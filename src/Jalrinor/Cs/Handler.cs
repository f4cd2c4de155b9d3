using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalrinor.Cs
{
    /// <summary>
    /// A piece of work run once a frame until Run says it is done.
    /// </summary>
    public interface ITask
    {
        bool Run();
    }

    /// <summary>
    /// The one live T, created on its own GameObject when there is none.
    /// </summary>
    public static class SingletonScript<T> where T : MonoBehaviour
    {
        public static T Instance
        {
            get { return UnityEngine.Object.FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>(); }
        }
    }

    public class Handler : MonoBehaviour
    {
        private readonly List<ITask> tasks = new List<ITask>();

        public void Submit(ITask task)
        {
            tasks.Add(task);
        }

        public void HandleDelay(Action<object> action, float seconds)
        {
            StartCoroutine(Delay(action, Time.time + seconds));
        }

        private IEnumerator Delay(Action<object> action, float time)
        {
            while (Time.time < time)
            {
                yield return null;
            }
            action(null);
        }

        void Update()
        {
            foreach (var task in tasks.ToArray())
            {
                if (task.Run())
                {
                    tasks.Remove(task);
                }
            }
        }
    }
}
