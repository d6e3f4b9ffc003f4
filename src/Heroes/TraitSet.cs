using System;
using System.Collections.Generic;

namespace Heroes
{
    /// <summary>
    /// The traits a hero is described with: a name key and a description key each.
    /// </summary>
    [Serializable]
    public class TraitSet
    {
        public List<Trait> Traits = new List<Trait>();

        [Serializable]
        public struct Trait
        {
            public string NameKey;
            public string DescriptionKey;
        }
    }
}
