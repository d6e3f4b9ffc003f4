using System;
using System.Collections.Generic;
using UnityEngine;

namespace Characters
{
    /// <summary>
    /// One pose-to-sprite pair in a character's avatar list.
    /// </summary>
    [Serializable]
    public class CharacterAvatarEntry
    {
        public CharacterPoseId PoseId;
        public Sprite Avatar;
    }

    [CreateAssetMenu(menuName = "DcgAssets/Character")]
    /// <summary>
    /// Class representing the characters templates
    /// </summary>
    public class Character : ScriptableObject
    {
        [SerializeField] protected CharacterId _id;

        [SerializeField] protected string _nameLabel;

        [SerializeField]
        private List<CharacterAvatarEntry> _avatars = new List<CharacterAvatarEntry>();

        public CharacterId Id => _id;
        public string NameLabel => _nameLabel;

        /// <summary>
        /// Returns the avatar sprite for a given pose, or null if this character doesn't have one for that pose
        /// </summary>
        public Sprite GetAvatar(CharacterPoseId poseId)
        {
            // With several entries for the same pose, the first one in the list wins. No matching
            // entry gives null.
            return _avatars.Find(e => e.PoseId == poseId)?.Avatar;
        }
    }
}
