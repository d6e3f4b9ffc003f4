/*
 * Stores named integer counters for one card copy as a list of key-value entries, with a Changed
 * event for observers. Set and CopyFrom raise the event. Clone and ToEntryList hand out fresh
 * entry objects, so outside code never shares the live entries.
 */
using System;
using System.Collections.Generic;

namespace Cards.CopyState
{
    /// <summary>
    /// The per-copy persistent state of a card that accumulates a counter
    /// across the run: each named value survives the card leaving and
    /// returning.
    /// </summary>
    public class CardCopyCounters
    {
        public IReadOnlyList<CardCounterEntry> Entries { get { return _entries; } }

        /// <summary>Fired when a value changes and when the content is replaced.</summary>
        public event Action Changed;

        /// <summary>
        /// A missing key returns the caller's initial value without storing it, so reading never
        /// adds an entry or raises Changed.
        /// </summary>
        public int Get(string key, int initial)
        {
            CardCounterEntry entry = Find(key);

            return entry != null ? entry.Value : initial;
        }

        public void Set(string key, int value)
        {
            CardCounterEntry entry = Find(key);

            // Writing the value already stored does nothing and raises nothing; a new key is
            // appended and does raise Changed.
            if (entry != null && entry.Value == value)
            {
                return;
            }

            if (entry == null)
            {
                _entries.Add(new CardCounterEntry { Key = key, Value = value });
            }
            else
            {
                entry.Value = value;
            }

            if (Changed != null)
            {
                Changed();
            }
        }

        /// <summary>Replaces the content - the load path.</summary>
        public void CopyFrom(IEnumerable<CardCounterEntry> entries)
        {
            // Clears first, then copies each entry into a new object so the caller's list is not
            // aliased; null entries and null or empty keys are skipped. Duplicate keys are kept as
            // given, and Get and Set only ever see the first one. Changed fires even when nothing
            // was loaded.
            _entries.Clear();

            if (entries != null)
            {
                foreach (CardCounterEntry entry in entries)
                {
                    if (entry == null || string.IsNullOrEmpty(entry.Key))
                    {
                        continue;
                    }

                    _entries.Add(new CardCounterEntry { Key = entry.Key, Value = entry.Value });
                }
            }

            if (Changed != null)
            {
                Changed();
            }
        }

        public CardCopyCounters Clone()
        {
            // The copy starts with no Changed subscribers.
            CardCopyCounters copy = new CardCopyCounters();

            foreach (CardCounterEntry entry in _entries)
            {
                copy._entries.Add(new CardCounterEntry { Key = entry.Key, Value = entry.Value });
            }

            return copy;
        }

        public List<CardCounterEntry> ToEntryList()
        {
            List<CardCounterEntry> copies = new List<CardCounterEntry>(_entries.Count);

            foreach (CardCounterEntry entry in _entries)
            {
                copies.Add(new CardCounterEntry { Key = entry.Key, Value = entry.Value });
            }

            return copies;
        }

        private CardCounterEntry Find(string key)
        {
            foreach (CardCounterEntry entry in _entries)
            {
                if (entry.Key == key)
                {
                    return entry;
                }
            }

            return null;
        }

        private readonly List<CardCounterEntry> _entries = new List<CardCounterEntry>();
    }
}
