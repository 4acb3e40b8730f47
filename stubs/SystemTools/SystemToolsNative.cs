// Stand-in for the device side of the system tools plugin (Java class com.my.SystemToolsWrapper), as far as it keeps state: the write permission, asked for and answered "allow" at once, kept until EngineLoop.Reset.
using UnityEngine;

namespace SystemTools
{
    public static class SystemToolsNative
    {
        public const string ClassName = "com.my.SystemToolsWrapper";

        private static bool s_writeGranted;

        static SystemToolsNative()
        {
            EngineLoop.Resetting += () => s_writeGranted = false;
        }

        internal static object Call(string method, object[] args)
        {
            if (method == "requestWritePermission")
            {
                s_writeGranted = true;
            }
            return method == "checkWritePermission" ? (object)s_writeGranted : null;
        }
    }
}
