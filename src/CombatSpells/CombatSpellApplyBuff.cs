/*
 * Applies the configured buff to the target through the target's BuffManager, after spawning the
 * event prefab. The buff is tagged with the id of the card that caused it. Through
 * ICardFeatureTarget, upgrades can ask which features the buff behaviour type supports and switch
 * them on in the setup data.
 */
using System;
using System.Collections.Generic;
using Buffs;
using Buffs.BuffBehaviours;
using Cards;
using Cards.Upgrades;
using Encounters;
using Enums;
using Helpers;
using Managers;
using UnityEngine;

namespace CombatSpells
{
    public class CombatSpellApplyBuff : CombatSpell, ICardFeatureTarget
    {
        [SerializeField] protected BuffBehaviour _buffBehaviour;
        [SerializeField] protected BuffSetupData _buffSetupData;

        /// <summary>
        /// Gives an empty set when either the behaviour or the setup data is unassigned, so no
        /// feature is offered that EnableFeature would have nowhere to store.
        /// </summary>
        public IReadOnlyCollection<CardFeature> SupportedFeatures =>
            _buffBehaviour != null && _buffSetupData != null
                ? SupportsCardFeatureAttribute.Of(_buffBehaviour.GetType())
                : Array.Empty<CardFeature>();

        public void EnableFeature(CardFeature feature)
        {
            // Changes this component's setup data object, which every later AddBuff call on this
            // component passes along.
            _buffSetupData.EnableFeature(feature);
        }

        public override bool CanBeCasted(EncounterControllerCombat combatController)
        {
            return true;
        }

        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat encounterControllerCombat)
        {
            SpawnEventPrefab(encounterControllerCombat);
            // Passes the same _buffBehaviour and _buffSetupData instances on every cast.
            encounterControllerCombat.GetComponent<BuffManager>().AddBuff(_buffBehaviour, _buffSetupData, SourceCardId(cardController));
        }

        /// <summary>
        /// The card that caused this buff: the cast card's definition, else this object's own definition.
        /// <see cref="Enums.CardId.NONE"/> when there is neither.
        /// </summary>
        private CardId SourceCardId(Cards.Card cardController)
        {
            if (cardController != null && cardController.Definition != null)
            {
                return cardController.Definition.CardId;
            }

            return TryGetComponent(out CardDefinition definition) ? definition.CardId : CardId.NONE;
        }
    }
}
