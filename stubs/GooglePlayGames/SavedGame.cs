// Stand-in for the Google Play Games Saved Games API. The account's cloud is the folder that the environment
// variable SAVED_GAMES_CLOUD names (default: persistentDataPath/SavedGamesCloud), one file per saved game;
// every answer comes on the next frame.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        AuthenticationError = -3
    }

    public enum ConflictResolutionStrategy
    {
        UseMostRecentlySaved
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            /// <summary>
            /// Build gives an empty update here, and CommitUpdate ignores it; in the plugin the
            /// update carries description, cover image and played-time changes.
            /// </summary>
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, Enum source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    internal class SavedGameClient : ISavedGameClient
    {
        private class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
        }

        private readonly Func<bool> m_signedIn;

        public SavedGameClient(Func<bool> signedIn)
        {
            m_signedIn = signedIn;
        }

        private static string CloudPath(string filename)
        {
            string folder = Environment.GetEnvironmentVariable("SAVED_GAMES_CLOUD");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Application.persistentDataPath, "SavedGamesCloud");
            }
            return Path.Combine(Directory.CreateDirectory(folder).FullName, filename);
        }

        // Runs the request on the next frame, or answers AuthenticationError when nobody is signed in.
        private void Answer<T>(Action<SavedGameRequestStatus, T> callback, Func<T> work)
        {
            bool signedIn = m_signedIn();
            EngineLoop.Post(() =>
            {
                if (signedIn)
                {
                    T result = work();
                    callback?.Invoke(SavedGameRequestStatus.Success, result);
                }
                else
                {
                    callback?.Invoke(SavedGameRequestStatus.AuthenticationError, default);
                }
            });
        }

        // There is one copy of each saved game, so there is never a conflict to resolve.
        public void OpenWithAutomaticConflictResolution(string filename, Enum source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // source and resolutionStrategy are ignored in this stub; the plugin uses them to
            // choose between cache and network and to pick among conflicting copies.
            Answer<ISavedGameMetadata>(callback, () =>
            {
                string path = CloudPath(filename);
                if (!File.Exists(path))
                {
                    File.WriteAllBytes(path, new byte[0]);
                }
                return new Metadata { Filename = filename };
            });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            Answer(completedCallback, () => File.ReadAllBytes(CloudPath(metadata.Filename)));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Answer(callback, () =>
            {
                File.WriteAllBytes(CloudPath(metadata.Filename), updatedBinaryData);
                return metadata;
            });
        }
    }
}
