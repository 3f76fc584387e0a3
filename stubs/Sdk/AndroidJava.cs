// Stands in for Unity's Android bridge (AndroidJavaObject/AndroidJavaClass/AndroidJavaRunnable): calls are recorded in Engine.Calls and answer defaults.
using System;
using System.Linq;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string szClass;

        public AndroidJavaObject(string className, params object[] args) { szClass = className; Record("new", args); }
        protected AndroidJavaObject(string className, bool bClass) { szClass = className; }

        private void Record(string szMethod, object[] args)
        {
            string szArgs = args == null ? "" : string.Join(",", args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).szClass : a is Delegate ? "runnable" : Convert.ToString(a)));
            Engine.Calls.Add("Android." + szClass + "." + szMethod + "(" + szArgs + ")");
        }

        // What the phone would answer where a default would mislead the game (online, screen size, SDK level).
        private static object Answer(string szName)
        {
            switch (szName)
            {
                case "IsInternetConnected": case "IsConfirmPermission": return true;
                case "SDK_INT": return 28;
                case "widthPixels": return Screen.width;
                case "heightPixels": return Screen.height;
            }
            return null;
        }

        private static T Default<T>(string szName)
        {
            object o = Answer(szName);
            if (o is T) return (T)o;
            if (typeof(T) == typeof(string)) return (T)(object)string.Empty;
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(szName, true);
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
            // A lone runnable argument runs at once on the calling thread here; in Unity it goes
            // to Java, which decides when and on which thread it runs.
            if (args != null && args.Length == 1 && args[0] is AndroidJavaRunnable) ((AndroidJavaRunnable)args[0])();
        }
        public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Default<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return Default<T>(methodName); }
        public T Get<T>(string fieldName) { return Default<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Default<T>(fieldName); }
        /// <summary>
        /// Does nothing here; Unity's Dispose frees the Java reference it holds.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
