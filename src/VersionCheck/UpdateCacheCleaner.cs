using System;
using System.IO;
using UnityEngine;

namespace VersionCheck
{
    /// <summary>
    /// The single place the downloaded-installer file lives on disk, and the clean-up both ends
    /// of a download use.
    ///
    /// Payloads go to the app's own temporary cache, <c>Application.temporaryCachePath/Updates</c>,
    /// are saved under names that carry the manifest's version, are verified by SHA256 before
    /// anything starts them, and are cleaned before each download and at every start.
    ///
    /// The sweep lists the folder's files and deletes them; it never reads them.
    /// </summary>
    public static class UpdateCacheCleaner
    {
        public const string FolderName = "Updates";

        public static string Folder => Path.Combine(Application.temporaryCachePath, FolderName);

        // Every start drops whatever an earlier download or installer left behind.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void CleanAtStart()
        {
            Clean();
        }

        /// <summary>
        /// Removes every file the download folder holds. No file is read, and a failure leaves
        /// the file where the next attempt's listing will find it again.
        /// </summary>
        public static void Clean()
        {
            string[] files;
            try
            {
                var folder = Folder;
                if (!Directory.Exists(folder))
                {
                    return;
                }

                // GetFiles lists the top level only, so a subfolder is left in place.
                files = Directory.GetFiles(folder);
            }
            catch (Exception exception)
            {
                Debug.Log($"VERSION CHECK : could not list the update folder ({exception.Message})");
                return;
            }

            // Each file is deleted on its own, so one file that cannot be deleted, such as an
            // installer still running, does not keep the rest.
            foreach (var file in files)
            {
                TryDelete(file);
            }
        }

        public static void TryDelete(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception exception)
            {
                Debug.Log($"VERSION CHECK : left {Path.GetFileName(path)} in the update folder ({exception.Message})");
            }
        }
    }
}
