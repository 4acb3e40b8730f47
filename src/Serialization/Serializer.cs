/*
 * Saves and loads objects as binary-formatted files. SaveToFile and LoadFromFile both hold
 * s_fileLock while the file is open, so file access from different threads never overlaps.
 * SaveToFileAsync chains each save onto the previous one, so queued saves finish in call order.
 * Failures are logged rather than thrown, and a failed load returns the type's default.
 * LoadFromStream reads a caller's stream outside the lock.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Serialization {
	public static class Serializer {

        // One save or load of a file at a time, and async saves in the order they were asked for, so that no
        // writer or reader meets another's bytes half written.
        private static readonly object s_fileLock = new object();
        /// <summary>
        /// Tail of the save chain; it starts completed so the first async save runs at once.
        /// </summary>
        private static Task s_lastSave = Task.CompletedTask;

        public static void SaveToFile<T>(string fileName, T serializableObject, bool compressed = false)
		{
            FileStream stream = null;
            Monitor.Enter(s_fileLock);
			try
			{				
                BinaryFormatter formatter = new BinaryFormatter();
                stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                formatter.Serialize(stream, serializableObject);
			}
			catch (Exception e)
			{
                // The error is logged and swallowed, so the caller gets no sign that the save
                // failed.
                Debug.LogError(e.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
                Monitor.Exit(s_fileLock);
            }
		}

        public static void SaveToFileAsync<T>(string fileName, T serializableObject, bool compressed = false)
        {
            // ContinueWith with default options runs even when the previous task faulted, and
            // SaveToFile catches its own errors, so one bad save does not stop later ones. The
            // caller gets no task to await.
            s_lastSave = s_lastSave.ContinueWith(t =>
            {
                SaveToFile<T>(fileName, serializableObject, compressed);
            }, TaskScheduler.Default);
        }

        public static T LoadFromFile<T>(string fileName)
		{
            FileStream fileStream = null;
            Monitor.Enter(s_fileLock);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                fileStream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);              
                fileStream.Position = 0;
                return (T)formatter.Deserialize(fileStream);
			}
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                // Any failure ends here, such as a missing file, unreadable data or an object of
                // another type, and the caller gets null for reference types or zero for numbers.
                return default(T);
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                Monitor.Exit(s_fileLock);
            }
		}

        /// <summary>
        /// Reads from the stream's current position, takes no lock, and lets exceptions reach the
        /// caller.
        /// </summary>
        public static T LoadFromStream<T>(Stream stream)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            return (T)formatter.Deserialize(stream);
        }

        private static void SetNormalAttributesForFile(string fileName)
        {
            var apiLevel = SystemToolsWrapper.GetAndroidApiLevel();
            // Returns early on Android API levels 21 and 22; on other levels an existing file's
            // attributes are reset to Normal.
            if (apiLevel == 21 || apiLevel == 22)
            {
                return;
            }
            if (File.Exists(fileName))
            {
                File.SetAttributes(fileName, FileAttributes.Normal);
            }
        }
    }
}
