/*
 * Card spell that adds its configured buff behaviour and setup data to the player's BuffManager
 * and is always castable; as a tarot producer it reports the first tarot tied to that buff.
 */
using Cards;
using Cards.Tarots;
using UnityEngine;
using Buffs.BuffBehaviours;
using Buffs;
using Encounters;
using Enums;

namespace PlayerSpells
{
    public class PlayerSpellBuff : PlayerSpell, ITarotProducer
    {
        [SerializeField]
        protected BuffBehaviour _buffToApply;
        [SerializeField]
        protected BuffSetupData _buffSetupData;

        /// <summary>
        /// What opens its tooltip as a Tarot card: the first tarot producing its buff
        /// </summary>
        public CardId ProducedTarot
        {
            get { return TarotProducers.FirstIn(_buffToApply); }
        }

        public override bool CanBeCasted()
        {
            return true;
        }
        
        public override void CastLogic()
        {
            Player.PlayerInstance playerInstance = Managers.GlobalManager.GameContext.PlayerInstance;
            // The source card id is passed as NONE.
            playerInstance
                .GetComponent<BuffManager>()
                .AddBuff(_buffToApply, _buffSetupData, CardId.NONE);
        }
    }
}
