/*
 * Card spell that adds an amount of one resource type to the player, routing action points through
 * AddActionPoints and everything else through AddResource, then shows the measured gain on the
 * base event.
 */
using Cards.Upgrades;
using Enums;
using UnityEngine;

namespace PlayerSpells
{
    public class PlayerSpellGainResource : PlayerSpell
    {
        [SerializeField]
        private ResourceTypeEnum _resourceType;
        [SerializeField]
        [CardParameter("resource_gain", "ui_card_parameter_resource_gain", 0)]
        private int _amountGained = 0;
        /// <summary>
        /// Set by CastLogic and read by SpawnEventPrefab, which Cast calls right after it.
        /// </summary>
        private int _lastAmountGained = 0;

        public override bool CanBeCasted()
        {
            return true;
        }
        
        protected override GameObject SpawnEventPrefab()
        {
            GameObject eventGameObject = base.SpawnEventPrefab();
            if (eventGameObject != null)
            {
                Helpers.DamageNumberHelper.SpawnDamageNumber(eventGameObject, _lastAmountGained.ToString(), eventGameObject.transform, _resourceType);
            }
            return eventGameObject;
        }

        public override void CastLogic()
        {
            Player.PlayerInstance player = Managers.GlobalManager.GameContext.PlayerInstance;
            int amountBeforeGain = player.GetResource(_resourceType);
            // Action points take their own method, while the other resource types use the generic
            // one.
            if (_resourceType==ResourceTypeEnum.ACTION_POINTS)
            {
                player.AddActionPoints(_amountGained);
            }
            else
            {
                player.AddResource(_resourceType, _amountGained);
            }
            // Measured as after minus before, so the displayed number reflects what the player
            // really received.
            _lastAmountGained = player.GetResource(_resourceType) - amountBeforeGain;
        }
    }
}
