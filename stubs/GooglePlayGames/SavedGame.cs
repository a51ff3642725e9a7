// Stand-in for GooglePlayGames.BasicApi.SavedGame (Google Play Games plugin ≤ 0.10, cloud saves): each save
// name is a file "savedgame_<name>.bin" under Application.persistentDataPath, so there is never a conflict to
// resolve. Opening needs a signed-in user and saved games enabled in the configuration; a save that was never
// written reads as an empty byte array, as a fresh cloud slot does. Callbacks are called at once.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    public enum DataSource
    {
        ReadNetworkOnly = 1
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public interface ISavedGameMetadata
    {
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public struct SavedGameMetadataUpdate
    {
        internal string UpdatedDescription;
        internal TimeSpan? UpdatedPlayedTime;

        public class Builder
        {
            string m_Description;
            TimeSpan? m_PlayedTime;

            public Builder WithUpdatedDescription(string description)
            {
                m_Description = description;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                m_PlayedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate { UpdatedDescription = m_Description, UpdatedPlayedTime = m_PlayedTime };
            }
        }
    }

    class FileSavedGameMetadata : ISavedGameMetadata
    {
        public string Filename;
        public string Description = "";
        public TimeSpan TotalTimePlayed;

        public string Path { get { return System.IO.Path.Combine(Application.persistentDataPath, "savedgame_" + Filename + ".bin"); } }
    }

    class FileSavedGameClient : ISavedGameClient
    {
        const string AllowedChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-._~";

        readonly PlayGamesPlatform m_Platform;

        public FileSavedGameClient(PlayGamesPlatform platform) { m_Platform = platform; }

        /// <summary>
        /// Ignores the data source and conflict strategy, since a local file has no conflicts, and
        /// calls back at once rather than after the cloud answers as the real plugin does.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = SavedGameRequestStatus.Success;
            if (!m_Platform.localUser.authenticated)
                status = SavedGameRequestStatus.AuthenticationError;
            else if (!m_Platform.Configuration.SavedGamesEnabled)
            {
                Debug.LogError("GooglePlayGames: saved games are not enabled in the PlayGamesClientConfiguration");
                status = SavedGameRequestStatus.InternalError;
            }
            else if (!IsValidFilename(filename))
                status = SavedGameRequestStatus.BadInputError;
            PlayGamesPlatform.Log("Open " + filename + ": " + status);
            callback(status, status == SavedGameRequestStatus.Success ? new FileSavedGameMetadata { Filename = filename } : null);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            var file = metadata as FileSavedGameMetadata;
            if (file == null)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            // Reads the local file, with a missing file giving an empty array, instead of fetching
            // the save from the cloud.
            byte[] data = File.Exists(file.Path) ? File.ReadAllBytes(file.Path) : new byte[0];
            PlayGamesPlatform.Log("Read " + file.Filename + ": " + data.Length + " bytes");
            completedCallback(SavedGameRequestStatus.Success, data);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var file = metadata as FileSavedGameMetadata;
            if (file == null || updatedBinaryData == null)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            // Writes the local file straight away and keeps the description and played time only
            // in the returned metadata, not stored with the save as the real plugin does.
            File.WriteAllBytes(file.Path, updatedBinaryData);
            var updated = new FileSavedGameMetadata
            {
                Filename = file.Filename,
                Description = updateForMetadata.UpdatedDescription ?? file.Description,
                TotalTimePlayed = updateForMetadata.UpdatedPlayedTime ?? file.TotalTimePlayed
            };
            PlayGamesPlatform.Log("Commit " + file.Filename + ": " + updatedBinaryData.Length + " bytes, " + updated.Description);
            callback(SavedGameRequestStatus.Success, updated);
        }

        static bool IsValidFilename(string filename)
        {
            if (string.IsNullOrEmpty(filename) || filename.Length > 100)
                return false;
            foreach (char c in filename)
            {
                if (AllowedChars.IndexOf(c) < 0)
                    return false;
            }
            return true;
        }
    }
}
