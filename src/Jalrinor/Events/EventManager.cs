/*
 * Keeps one combined delegate per event type in a lazily made shared instance; Register and
 * Unregister rebuild it and Post invokes it. Lookup uses the exact type argument, so base-type
 * listeners miss derived posts.
 */
using System;
using System.Collections.Generic;

namespace Jalrinor.Events
{
    /// <summary>
    /// Hands each posted event to every listener registered for its type.
    /// </summary>
    public class EventManager
    {
        private static EventManager instance;
        private readonly Dictionary<Type, Delegate> listeners = new Dictionary<Type, Delegate>();

        public static EventManager Instance
        {
            get { return instance ?? (instance = new EventManager()); }
        }

        public void Register<T>(Action<T> listener)
        {
            // Combining the same listener twice makes Post call it twice.
            listeners[typeof(T)] = Delegate.Combine(Listeners<T>(), listener);
        }

        public void Unregister<T>(Action<T> listener)
        {
            // Removing the last listener stores null, which Post skips.
            listeners[typeof(T)] = Delegate.Remove(Listeners<T>(), listener);
        }

        public void Post<T>(T e)
        {
            var listener = Listeners<T>();
            if (listener != null)
            {
                listener(e);
            }
        }

        private Action<T> Listeners<T>()
        {
            Delegate listener;
            listeners.TryGetValue(typeof(T), out listener);
            return listener as Action<T>;
        }
    }
}
