/*
 * Passes messages to the Unity console as plain logs or as errors.
 */
using UnityEngine;

namespace Dev
{
    public class Log
    {
        public static void D(object message)
        {
            Debug.Log(message);
        }

        public static void E(object message)
        {
            Debug.LogError(message);
        }
    }
}
