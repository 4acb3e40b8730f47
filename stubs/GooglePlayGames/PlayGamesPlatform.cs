// Stand-in for the Google Play Games plugin's platform, local user and client configuration. Sign-in answers on
// the next frame and succeeds unless a test sets PlayGamesPlatform.SignInRefused.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                EngineLoop.Post(() =>
                {
                    authenticated = authenticated || !SignInRefused;
                    callback?.Invoke(authenticated);
                });
            }
        }

        private static PlayGamesPlatform s_instance;

        // Stand-in only: a test sets this to make the user turn sign-in down.
        public static bool SignInRefused;

        private readonly PlayGamesClientConfiguration m_config;
        private readonly LocalUser m_localUser = new LocalUser();
        private readonly SavedGameClient m_savedGame;

        private PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            m_config = config;
            m_savedGame = new SavedGameClient(() => m_localUser.authenticated);
        }

        public ILocalUser localUser => m_localUser;

        // Only a configuration built with EnableSavedGames gives the Saved Games client.
        public ISavedGameClient SavedGame => m_config.IsSavedGamesEnabled ? m_savedGame : null;

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            s_instance = new PlayGamesPlatform(config);
        }

        public static PlayGamesPlatform Activate()
        {
            s_instance ??= new PlayGamesPlatform(new PlayGamesClientConfiguration());
            Social.Active = s_instance;
            return s_instance;
        }

        internal static void Reset()
        {
            s_instance = null;
            SignInRefused = false;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            private bool m_savedGames;

            public Builder EnableSavedGames()
            {
                m_savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { IsSavedGamesEnabled = m_savedGames };
            }
        }

        public bool IsSavedGamesEnabled { get; private set; }
    }
}
