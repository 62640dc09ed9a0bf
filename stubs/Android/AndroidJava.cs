// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass): calls go by class name to the device stand-ins in Devices.cs.
using System;

namespace UnityEngine {
    public class AndroidJavaObject : IDisposable {
        public readonly string className;

        /// <summary>
        /// Arguments are ignored here; the real constructor passes them to the Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { AndroidDevices.Call(className, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return (T)AndroidDevices.Call(className, methodName, args); }
        public void CallStatic(string methodName, params object[] args) { AndroidDevices.Call(className, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return (T)AndroidDevices.Call(className, methodName, args); }
        public T GetStatic<T>(string fieldName) { return (T)AndroidDevices.Get(className, fieldName); }
        public void Dispose() { }
        public override string ToString() { return className; }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
