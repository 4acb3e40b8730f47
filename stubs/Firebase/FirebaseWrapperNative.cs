// Stand-in for the device side of the Firebase analytics bridge (Java class com.my.FirebaseWrapper): it prints each event it receives, name and parameters, as the service would receive them.
using System;

namespace Firebase
{
    public static class FirebaseWrapperNative
    {
        public const string ClassName = "com.my.FirebaseWrapper";

        internal static object Call(string method, object[] args)
        {
            if (method == "SendEventToFirebase")
            {
                Console.WriteLine("Firebase event: " + args[0] + " " + args[1]);
            }
            return null;
        }
    }
}
