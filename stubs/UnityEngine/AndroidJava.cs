// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass: there is no Java side, so calls do nothing,
// typed calls give default(T) (unless a plugin stand-in answers), and each request is noted in AndroidJavaObject.Calls as "class.member" (its arguments in CallArguments).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private const int MaxCalls = 200;

        // The latest requests, oldest first, at most MaxCalls of them. Lock on the list to read it from another thread.
        public static readonly List<string> Calls = new List<string>();

        // The arguments of each entry of Calls, in step with it.
        public static readonly List<object[]> CallArguments = new List<object[]>();

        private readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className ?? string.Empty;
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Answer<ReturnType>(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Answer<object>(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Answer<ReturnType>(methodName, args);
        }

        // Plugins whose device side keeps state (stubs/<plugin>/) answer their class's calls.
        private static readonly Dictionary<string, Func<string, object[], object>> s_plugins =
            new Dictionary<string, Func<string, object[], object>> { { CalroRex.CalroRexNative.ClassName, CalroRex.CalroRexNative.Call },
                { ShareTool.ShareToolNative.ClassName, ShareTool.ShareToolNative.Call }, { ShareTool.ShareToolNative.ClipboardClassName, ShareTool.ShareToolNative.Call },
                { SystemTools.SystemToolsNative.ClassName, SystemTools.SystemToolsNative.Call },
                { Firebase.FirebaseWrapperNative.ClassName, Firebase.FirebaseWrapperNative.Call }, { AndroidEmail.SendEmailNative.ClassName, AndroidEmail.SendEmailNative.Call } };

        private ReturnType Answer<ReturnType>(string methodName, object[] args)
        {
            Record(methodName, args);
            Func<string, object[], object> plugin;
            return s_plugins.TryGetValue(m_ClassName, out plugin) && plugin(methodName, args) is ReturnType answer ? answer : default(ReturnType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Record(fieldName);
            return default(FieldType);
        }

        public void Dispose()
        {
        }

        internal static void Reset()
        {
            lock (Calls)
            {
                Calls.Clear();
                CallArguments.Clear();
            }
        }

        private void Record(string member, object[] args = null)
        {
            lock (Calls)
            {
                Calls.Add(m_ClassName + "." + member);
                CallArguments.Add(args ?? new object[0]);
                if (Calls.Count > MaxCalls)
                {
                    Calls.RemoveRange(0, Calls.Count - MaxCalls);
                    CallArguments.RemoveRange(0, CallArguments.Count - MaxCalls);
                }
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
