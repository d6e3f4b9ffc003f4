using System;
using UnityEngine;

namespace Cards.CopyState
{
    //
    // One counter a card carries: Key is the variable's name, Value the number itself.
    //
    [Serializable]
    public class CardCounterEntry
    {
        /// <summary>
        /// Public fields, so Unity's serializer stores both.
        /// </summary>
        public string Key;
        public int Value;
    }
}
