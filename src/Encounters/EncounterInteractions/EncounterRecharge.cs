using UnityEngine;

namespace Encounters.EncounterInteractions
{
    /// <summary>
    /// Rechargeable-encounter flag. An interaction encounter that carries one is spent on use
    /// and comes back after RechargeRounds whole rounds.
    /// </summary>
    public class EncounterRecharge : MonoBehaviour
    {
        [Tooltip("Rounds before it can be used again. Used in turn T, it is ready when turn T + this opens.")]
        [SerializeField, Min(1)] private int _rechargeRounds = 10;

        // Floored at 1.
        public int RechargeRounds { get { return Mathf.Max(1, _rechargeRounds); } }
    }
}
