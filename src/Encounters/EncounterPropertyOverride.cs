using UnityEngine;

namespace Encounters
{
    /// <summary>
    /// Optional per-prefab overrides for encounter controller behaviour flags.
    /// Attach to an encounter controller prefab to override the serialized flag
    /// on its EncounterController instances.
    ///
    /// TriState.Unset leaves the EncounterController value as configured in the prefab inspector (default behaviour).
    /// TriState.True / TriState.False force the corresponding value.
    /// </summary>
    public class EncounterPropertyOverride : MonoBehaviour
    {
        public enum TriState
        {
            Unset,
            True,
            False
        }

        /// <summary>
        /// Unity stores enum fields by their numeric value, so reordering these members would
        /// change what existing prefabs hold. Unset is the first member, so a field nobody sets in
        /// the Inspector leaves the prefab's own value alone.
        /// </summary>
        [SerializeField] protected TriState _autoTriggerOnExplore = TriState.Unset;
        [SerializeField] protected TriState _terminateOnTrigger = TriState.Unset;
        [SerializeField] protected TriState _blocksPassage = TriState.Unset;
        [SerializeField] protected TriState _blocksInternalConnections = TriState.Unset;
        [SerializeField] protected TriState _blocksExploration = TriState.Unset;
        [SerializeField] protected TriState _disableOnTerminate = TriState.Unset;

        public TriState AutoTriggerOnExplore { get { return _autoTriggerOnExplore; } }
        public TriState TerminateOnTrigger { get { return _terminateOnTrigger; } }
        public TriState BlocksPassage { get { return _blocksPassage; } }
        public TriState BlocksInternalConnections { get { return _blocksInternalConnections; } }
        public TriState BlocksExploration { get { return _blocksExploration; } }
        public TriState DisableOnTerminate { get { return _disableOnTerminate; } }
    }
}
