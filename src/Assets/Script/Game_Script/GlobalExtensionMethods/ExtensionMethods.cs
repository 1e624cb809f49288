/*
 * Adds a delayed Invoke with an argument to MonoBehaviour. A coroutine started on the behaviour
 * waits the given number of seconds, then sends the named message with the options object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public static class ExtensionMethods
    {
        public static void Invoke(this MonoBehaviour behaviour, string method, object options, float delay)
        {
            behaviour.StartCoroutine(_invoke(behaviour, method, delay, options));
        }

        private static IEnumerator _invoke(this MonoBehaviour behaviour, string method, float delay, object options)
        {
            // A zero or negative delay skips the wait, so the message is sent during the
            // StartCoroutine call itself.
            if (delay > 0f)
                yield return new WaitForSeconds(delay);
            behaviour.SendMessage(method, options);
            yield return null;
        }
    }
}
