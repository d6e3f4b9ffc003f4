using Campaigns;
using UnityEngine;
using Utils;

namespace Game.Save
{
    /// <summary>
    /// Reads and writes the run snapshot of a dungeon in the open campaign's folder:
    /// <c>campaigns/&lt;id&gt;/runSnapshot&lt;dungeon&gt;.json</c>. Writes go through a .tmp file and keep the
    /// previous snapshot as .bak.
    /// </summary>
    public static class RunSnapshotStore
    {
        /// <summary>The snapshot's path relative to the save root; null with no campaign open.</summary>
        private static string RelativePath(string dungeonTag)
        {
            string folder = CampaignSession.CurrentFolder;
            return string.IsNullOrEmpty(folder) ? null : folder + "/runSnapshot" + dungeonTag + ".json";
        }

        public static bool Exists(string dungeonTag)
        {
            string path = RelativePath(dungeonTag);
            return path != null && FileManager.Exists(path);
        }

        public static bool Write(string dungeonTag, RunSnapshot snapshot)
        {
            string path = RelativePath(dungeonTag);
            bool written = FileManager.WriteToFile(path, JsonUtility.ToJson(snapshot, true));
            Debug.Log(written ? $"RUN SNAPSHOT : Saved {path}" : $"RUN SNAPSHOT : Could not save {path}");
            return written;
        }

        public static bool TryRead(string dungeonTag, out RunSnapshot snapshot)
        {
            bool found = FileManager.LoadFromFile(RelativePath(dungeonTag), out string content);
            snapshot = found ? JsonUtility.FromJson<RunSnapshot>(content) : null;
            return found;
        }

        /// <summary>Deletes the snapshot and its backup, so the dungeon has no resumable run.</summary>
        public static void Delete(string dungeonTag)
        {
            string path = RelativePath(dungeonTag);
            if (!FileManager.Exists(path))
            {
                return;
            }

            FileManager.Delete(path);
            FileManager.Delete(path + ".bak");
            Debug.Log($"RUN SNAPSHOT : Deleted {path}");
        }
    }
}
