/*
 * Maps character ids to Character assets through a list filled in the inspector; GetCharacter
 * scans it in order and returns the first matching entry's Character, or null when no entry
 * matches the id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Characters
{
    [Serializable]
    public class CharacterEntry
    {
        public CharacterId Id;
        public Character Character;
    }

    /// <summary>
    /// Class managing the various characters templates
    /// </summary>
    public class CharacterManager : MonoBehaviour
    {
        [SerializeField]
        private List<CharacterEntry> _characters = new List<CharacterEntry>();

        public Character GetCharacter(CharacterId id)
        {
            return _characters.Find(e => e.Id == id)?.Character;
        }
    }
}
