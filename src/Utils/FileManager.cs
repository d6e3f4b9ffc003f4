using System;
using System.IO;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Files of the save root (<see cref="Application.persistentDataPath"/>). Every path is relative to it.
    /// </summary>
    public static class FileManager
    {
        public static string FullPath(string relativePath)
        {
            return Path.Combine(Application.persistentDataPath, relativePath);
        }

        public static bool Exists(string relativePath)
        {
            return File.Exists(FullPath(relativePath));
        }

        public static bool LoadFromFile(string relativePath, out string content)
        {
            content = null;
            string path = FullPath(relativePath);

            if (!File.Exists(path))
            {
                return false;
            }

            try
            {
                content = File.ReadAllText(path);
                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError($"FILE MANAGER : failed to read {path}: {exception.Message}");
                return false;
            }
        }

        /// <summary>
        /// Writes the file through a <c>.tmp</c> copy swapped in at the end, keeping the previous content
        /// as <c>.bak</c>, so an interrupted write never leaves a half-written file. Creates the folders.
        /// </summary>
        public static bool WriteToFile(string relativePath, string content)
        {
            string path = FullPath(relativePath);
            string temporary = path + ".tmp";

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(temporary, content);

                if (File.Exists(path))
                {
                    File.Replace(temporary, path, path + ".bak");
                }
                else
                {
                    File.Move(temporary, path);
                }

                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError($"FILE MANAGER : failed to write {path}: {exception.Message}");
                return false;
            }
        }

        public static void Delete(string relativePath)
        {
            string path = FullPath(relativePath);

            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception exception)
            {
                Debug.LogError($"FILE MANAGER : failed to delete {path}: {exception.Message}");
            }
        }

        /// <summary>
        /// Deletes a folder and everything in it. True when the folder is gone afterwards.
        /// </summary>
        public static bool DeleteFolder(string relativePath)
        {
            string path = FullPath(relativePath);

            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }

                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError($"FILE MANAGER : failed to delete {path}: {exception.Message}");
                return !Directory.Exists(path);
            }
        }
    }
}
