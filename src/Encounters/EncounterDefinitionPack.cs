/*
 * Returns the pack's definitions whose level range holds the given level, in random order, as a
 * new array on each call; the serialized array is never reordered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Encounters
{
    /// <summary>
    /// A set of encounter definitions a spawner draws from; the definitions of a level come in random order.
    /// </summary>
    public class EncounterDefinitionPack : MonoBehaviour
    {
        [SerializeField] private EncounterDefinition[] _encounterDefinitions = new EncounterDefinition[0];

        public EncounterDefinition[] GetEncounterDefinitions(int dungeonLevel)
        {
            List<EncounterDefinition> definitions = new List<EncounterDefinition>();
            foreach (EncounterDefinition definition in _encounterDefinitions)
            {
                if (definition.IsInLevelRange(dungeonLevel))
                {
                    definitions.Add(definition);
                }
            }
            // Fisher–Yates shuffle: Random.Range with ints excludes its maximum, so i + 1 lets an
            // item keep its place.
            for (int i = definitions.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                EncounterDefinition swap = definitions[i];
                definitions[i] = definitions[j];
                definitions[j] = swap;
            }
            return definitions.ToArray();
        }
    }
}
