// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass): the device's Java side is a log of the calls it received.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One call that reached the Java side: the class, the static method and its arguments.</summary>
    public sealed class AndroidJavaCall
    {
        public string className;
        public string method;
        public object[] args;

        public override string ToString() { return className + "." + method + "(" + string.Join(", ", args) + ")"; }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Every call the Java side received, in order (a test may clear it).</summary>
        public static readonly List<AndroidJavaCall> Calls = new List<AndroidJavaCall>();

        private readonly string javaClass;

        internal AndroidJavaObject(string className) { javaClass = className; }

        public void CallStatic(string methodName, params object[] args) { Receive(methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Receive(methodName, args);
            return default(T);
        }

        /// <summary>A static field: a Java object field gives a handle named after it; other fields read as their default.</summary>
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(javaClass + "." + fieldName);
            return default(T);
        }

        public void Dispose() { }

        public override string ToString() { return javaClass; }

        private void Receive(string method, object[] args)
        {
            AndroidJavaCall call = new AndroidJavaCall { className = javaClass, method = method, args = args ?? new object[0] };
            Calls.Add(call);
            Debug.Log("[android] " + call);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
