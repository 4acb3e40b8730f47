// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (ISocialPlatform, ILocalUser). Until a platform
// is activated, the device has no social service: its local user is signed out and sign-in answers false.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    internal class NoSocialPlatform : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser => this;
        public bool authenticated => false;

        public void Authenticate(Action<bool> callback)
        {
            EngineLoop.Post(() => callback?.Invoke(false));
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private static ISocialPlatform s_active;

        public static ISocialPlatform Active
        {
            get => s_active ??= new NoSocialPlatform();
            set => s_active = value;
        }

        public static ILocalUser localUser => Active.localUser;

        internal static void Reset()
        {
            s_active = null;
        }
    }
}
