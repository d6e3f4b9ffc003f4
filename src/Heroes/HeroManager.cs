/*
 * On first lookup, builds a map from hero id to definition out of every HeroDefinition asset under
 * the Resources folder, and serves all later lookups from that cache.
 */
using System.Collections.Generic;
using Enums;
using UnityEngine;

namespace Heroes
{
    /// <summary>
    /// The hero definitions, loaded once from Resources/Heroes and looked up by id.
    /// </summary>
    public static class HeroManager
    {
        private const string HeroResourcesFolder = "Heroes";

        private static Dictionary<HeroId, HeroDefinition> _definitions;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            // Runs at the start of each play session so the cache is rebuilt even when the editor
            // keeps static fields between sessions.
            _definitions = null;
        }

        public static IReadOnlyDictionary<HeroId, HeroDefinition> GetHeroDefinitions()
        {
            if (_definitions == null)
            {
                _definitions = new Dictionary<HeroId, HeroDefinition>();
                foreach (HeroDefinition definition in Resources.LoadAll<HeroDefinition>(HeroResourcesFolder))
                {
                    // TryAdd keeps the first asset loaded for an id and silently skips later
                    // duplicates.
                    _definitions.TryAdd(definition.HeroId, definition);
                }
            }
            return _definitions;
        }

        /// <returns>The hero's definition, or null for an unknown hero.</returns>
        public static HeroDefinition GetHeroDefinition(HeroId heroId)
        {
            GetHeroDefinitions().TryGetValue(heroId, out HeroDefinition definition);
            return definition;
        }
    }
}
