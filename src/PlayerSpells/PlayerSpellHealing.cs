/*
 * Card spell that heals the player by a configured amount through HealingLogic and shows that
 * amount as a green-style +x HP label on the base event.
 */
using Cards.Upgrades;
using Combat;
using Encounters;
using Enums;
using Helpers;
using Managers;
using UnityEngine;

namespace PlayerSpells
{
    public class PlayerSpellHealing : PlayerSpell
    {
        [SerializeField]
        [CardParameter("heal", "ui_card_parameter_heal", 0)]
        private int _healAmount;

        public override bool CanBeCasted()
        {
            return true;
        }
        
        protected override GameObject SpawnEventPrefab()
        {
            GameObject eventGameObject = base.SpawnEventPrefab();
            if (eventGameObject != null)
            {
                // The label shows the configured amount, not the HP actually restored, and is
                // skipped when no event prefab is set.
                Helpers.DamageNumberHelper.SpawnDamageNumber(eventGameObject, "+" +
                    _healAmount.ToString() + " " + Stats.GlobalLabels.GetTranslatedLabel(
                        Stats.StatID.HP_CURRENT), eventGameObject.transform);
            }
            return eventGameObject;
        }

        public override void CastLogic()
        {
            HealingLogic.HealUnit(Managers.GlobalManager.GameContext.PlayerInstance, _healAmount);
        }
    }
}
