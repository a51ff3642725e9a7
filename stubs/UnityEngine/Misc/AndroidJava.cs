// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine, the Android Java bridge): this
// is not Android, so every constructor and call throws, as off Android; the callers catch.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject() { }

        internal static Exception NoRuntime() { return new Exception("AndroidJavaClass: no Android runtime in the stand-in"); }

        public void Call(string methodName, params object[] args) { throw NoRuntime(); }
        public T Call<T>(string methodName, params object[] args) { throw NoRuntime(); }
        public T CallStatic<T>(string methodName, params object[] args) { throw NoRuntime(); }
        public T GetStatic<T>(string fieldName) { throw NoRuntime(); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw NoRuntime(); }
    }
}
