/*
 * Trap effect that adds a configured buff, with its setup data, to the player's BuffManager when a
 * trap fires. Apply logs an error and does nothing if either asset or the player's BuffManager is
 * missing. OnValidate gives editor warnings for missing assets or for a buff with no HUD widget
 * prefab.
 */
using UnityEngine;
using Managers;

namespace Encounters.TrapEffects
{
    // Trap effect: puts a buff (typically a curse) with its setup data on the player.
    public class TrapEffectApplyPlayerBuff : TrapEffect
    {
        [SerializeField] private Buffs.BuffBehaviours.BuffBehaviour _buffToApply;
        [SerializeField] private Buffs.BuffSetupData _buffSetupData;

        public override void Apply(EncounterControllerTrap trap)
        {
            if (_buffToApply == null || _buffSetupData == null)
            {
                Debug.LogError($"TrapEffectApplyPlayerBuff : '{name}' is missing its buff or its setup data, nothing applied.", this);
                return;
            }

            var playerBuffManager = GlobalManager.GameContext.PlayerInstance.GetComponent<Buffs.BuffManager>();
            if (playerBuffManager == null)
            {
                Debug.LogError("TrapEffectApplyPlayerBuff : the player has no BuffManager, nothing applied.", this);
                return;
            }

            // No card is involved here, so CardId.NONE is passed as the card.
            playerBuffManager.AddBuff(_buffToApply, _buffSetupData, Enums.CardId.NONE);
        }

        private void OnValidate()
        {
            if (_buffToApply == null || _buffSetupData == null)
            {
                Debug.LogWarning($"TrapEffectApplyPlayerBuff on '{name}' is missing its buff or its setup data.", this);
                return;
            }

            // Looks for BuffVisualData on the buff prefab itself; a missing widget only warns
            // here, and Apply does not check it at runtime.
            var visualData = _buffToApply.GetComponent<UI.Buffs.BuffVisualData>();
            if (visualData == null || visualData.BuffWidgetPrefab == null)
            {
                Debug.LogWarning($"TrapEffectApplyPlayerBuff on '{name}': {_buffToApply.name} has no HUD widget prefab, which every buff on the player needs.", this);
            }
        }
    }
}
