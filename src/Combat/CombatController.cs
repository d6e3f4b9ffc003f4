using System.Collections.Generic;
using Buffs;
using Cards;
using Cards.CopyState;
using Encounters;
using Enums;
using Events;
using GameEntities;
using Managers;
using Stats;
using UI;
using UnityEngine;

namespace Combat
{
    /// <summary>
    /// Runs the fights with creatures: the combat panel, the engagement (its card log and cost
    /// discounts), the card plays, damage to creatures and their counterattacks.
    /// </summary>
    public class CombatController : MonoBehaviour
    {
        [SerializeField] private CombatPanelController _combatPanel;

        private EncounterControllerCombat _currentEncounter;
        private bool _combatIsOngoing;
        private readonly List<CardTagEnum> _engagementCardLog = new List<CardTagEnum>();
        private readonly Dictionary<CardTagEnum, int> _costDiscounts = new Dictionary<CardTagEnum, int>();

        public bool CombatIsOngoing => _combatIsOngoing;

        private void Awake()
        {
            GameEventDispatcher.OnPlayerDefeat += OnPlayerDefeat;
            GameEventDispatcher.OnGameEnd += OnGameEnd;
        }

        private void OnDestroy()
        {
            GameEventDispatcher.OnPlayerDefeat -= OnPlayerDefeat;
            GameEventDispatcher.OnGameEnd -= OnGameEnd;
        }

        private void OnPlayerDefeat(PlayerDefeatEvent eventData)
        {
            CloseCombat();
        }

        private void OnGameEnd(GameEndEvent eventData)
        {
            CloseCombat();
        }

        #region Panel and engagement

        /// <summary>
        /// A creature met while exploring: shows it in the combat panel with Engage and Retreat.
        /// </summary>
        public void OpenCombat(EncounterControllerCombat encounterControllerCombat)
        {
            _currentEncounter = encounterControllerCombat;
            Debug.Log($"COMBAT : {encounterControllerCombat.EncounterGameEntity.name} blocks the way");
            _combatPanel.SetEncounterController(encounterControllerCombat);
            _combatPanel.EnablePanel();
        }

        /// <summary>
        /// The Engage button: starts the engagement with the creature the panel shows.
        /// </summary>
        public void Engage()
        {
            StartEngagement(_currentEncounter);
        }

        /// <summary>
        /// The Retreat button: ends the engagement and leaves the creature where it stands; the
        /// exploration it held goes on elsewhere.
        /// </summary>
        public void Retreat()
        {
            Debug.Log($"COMBAT : retreating from {_currentEncounter.EncounterGameEntity.name}");
            CloseCombat();
            ResumeExploration();
        }

        /// <summary>
        /// Called once a creature has died, or has gone with its floor (not <paramref name="died"/>): the fight it
        /// was engaged in is over; its death lets exploration go on, through the rooms it kept closed too, whether
        /// or not it was engaged.
        /// </summary>
        public void OnEncounterDefeated(EncounterControllerCombat encounterControllerCombat, bool died = true)
        {
            bool engaged = encounterControllerCombat == _currentEncounter;
            if (engaged)
            {
                CloseCombat();
            }
            if (died)
            {
                GlobalManager.GameManager.ProceedWithExploration();
            }
            else if (engaged)
            {
                ResumeExploration();
            }
        }

        /// <summary>
        /// The exploration the creature held goes on; nothing when no exploration is held.
        /// </summary>
        private static void ResumeExploration()
        {
            if (GlobalManager.DungeonBoardController.IsExplorationBlocked)
            {
                GlobalManager.GameManager.ProceedWithExploration();
            }
        }

        private void CloseCombat()
        {
            EndEngagement();
            _currentEncounter = null;
            _combatPanel.DisablePanel();
        }

        private void StartEngagement(EncounterControllerCombat encounterControllerCombat)
        {
            if (_combatIsOngoing && _currentEncounter == encounterControllerCombat)
            {
                return;
            }
            EndEngagement();
            _currentEncounter = encounterControllerCombat;
            _combatIsOngoing = true;
            Debug.Log($"COMBAT : engaging {encounterControllerCombat.EncounterGameEntity.name}");
            // The log is live from now on: card texts counting it show its (empty) count.
            GameEventDispatcher.InvokeOnEngagementCardLogChanged(new EngagementCardLogChangedEvent());
        }

        private void EndEngagement()
        {
            if (!_combatIsOngoing)
            {
                return;
            }
            _combatIsOngoing = false;
            _engagementCardLog.Clear();
            _costDiscounts.Clear();
            GameEventDispatcher.InvokeOnEngagementCardLogChanged(new EngagementCardLogChangedEvent());
            GameEventDispatcher.InvokeOnEngagementCostDiscountChanged(new EngagementCostDiscountChangedEvent());
        }

        /// <summary>
        /// Cards played this engagement sharing any tag bit with the given tags.
        /// </summary>
        public int EngagementCardCount(CardTagEnum cardTag)
        {
            return _engagementCardLog.FindAll(loggedTag => (loggedTag & cardTag) != 0).Count;
        }

        public void AddCostDiscount(CardTagEnum cardTag, int discount)
        {
            _costDiscounts.TryGetValue(cardTag, out int current);
            _costDiscounts[cardTag] = current + discount;
            Debug.Log($"COMBAT : {cardTag} cards cost {current + discount} less this engagement");
            GameEventDispatcher.InvokeOnEngagementCostDiscountChanged(new EngagementCostDiscountChangedEvent());
        }

        /// <summary>
        /// The sum of the discounts whose tag the card shares; 0 for cards that take no discount.
        /// </summary>
        public int GetCostDiscount(Card card)
        {
            if (!card.ReceivesEngagementDiscounts)
            {
                return 0;
            }
            int discount = 0;
            foreach (KeyValuePair<CardTagEnum, int> entry in _costDiscounts)
            {
                if ((entry.Key & card.CardTag) != 0)
                {
                    discount += entry.Value;
                }
            }
            return discount;
        }

        #endregion

        #region Card play

        /// <summary>
        /// Plays a spell card dropped by the player: a combat spell on the given creature, a player
        /// spell on the table (no creature). Returns false, with nothing spent, when it is refused.
        /// </summary>
        public bool TryPlayCard(Card card, EncounterControllerCombat target)
        {
            CombatSpellCard combatSpellCard = card as CombatSpellCard;
            if (!card.CanBePlayed()
                || (combatSpellCard != null && (target == null || target.Terminated || !combatSpellCard.CanBeCasted(target))))
            {
                Debug.Log($"COMBAT : {card.CardId} cannot be played here");
                return false;
            }
            if (!card.PlayerHasResourceToCast())
            {
                Debug.Log($"COMBAT : {card.CardId} refused, it costs {card.EffectivePointCost} and the player has not enough");
                return false;
            }

            if (combatSpellCard != null)
            {
                StartEngagement(target);
            }
            // Taken before the play, which may change the discounts.
            int castCost = card.EffectivePointCost;
            card.ConsumeCardOnPlay(castCost);
            if (combatSpellCard != null)
            {
                combatSpellCard.Play(target);
            }
            else if (card is PlayerSpellCard playerSpellCard)
            {
                playerSpellCard.Play();
            }
            card.ConsumeCardOnInteractionComplete(castCost);
            Debug.Log($"COMBAT : {card.CardId} played for {castCost}");

            if (_combatIsOngoing)
            {
                _engagementCardLog.Add(card.CardTag);
                GameEventDispatcher.InvokeOnEngagementCardLogChanged(new EngagementCardLogChangedEvent());
            }
            if (card.TryTakePendingReturn(out CardCopyCounters counters))
            {
                GlobalManager.PlayerDeckManager.ReturnToHand(card.CardId, counters);
            }
            if (combatSpellCard != null)
            {
                CounterAttack(target);
            }
            GlobalManager.CardManager.DespawnCard(card.gameObject);
            return true;
        }

        #endregion

        #region Damage

        /// <summary>
        /// Deals a hit to a creature: buffs change it first, the overkill is stored on the hit, and
        /// a creature brought to 0 HP waits for its death in the ChainDeathSequencer.
        /// </summary>
        public void InflictDamage(EncounterControllerCombat encounterControllerCombat, Damage damage)
        {
            GameEntityCreature creature = encounterControllerCombat.GameEntityCreature;
            GameEventDispatcher.InvokeOnBeforePlayerDealDamage(new BeforePlayerDealDamageEvent(damage));
            int currentHp = creature.UnitHP;
            damage.Amount = Mathf.Max(0, damage.Amount);
            damage.Overkill = Mathf.Max(0, damage.Amount - Mathf.Max(0, currentHp));
            creature.SetUnitHP(currentHp - damage.Amount);
            Debug.Log($"COMBAT : {creature.name} takes {damage.Amount} {damage.Type} damage from {damage.Source} (HP {currentHp} -> {creature.UnitHP})");
            GameEventDispatcher.InvokeOnDamageDealt(new DamageDealtEvent(encounterControllerCombat.EncounterGameEntity.gameObject, false, damage));

            if (!creature.IsAlive && !encounterControllerCombat.DeathPending && !encounterControllerCombat.Terminated)
            {
                encounterControllerCombat.SetDeathPending();
                GlobalManager.ChainDeathSequencer.Enqueue(encounterControllerCombat);
            }
        }

        /// <summary>
        /// A creature that survives a card hits back with its ATTACK stat, lowered by its buffs.
        /// </summary>
        private void CounterAttack(EncounterControllerCombat encounterControllerCombat)
        {
            if (!encounterControllerCombat.IsAlive || encounterControllerCombat.DeathPending || encounterControllerCombat.Terminated)
            {
                return;
            }
            GameEntityCreature creature = encounterControllerCombat.GameEntityCreature;
            Damage hit = new Damage(DamageTypeEnum.PHYSICAL, (int)creature.UnitStats.GetValue(StatID.ATTACK),
                DamageEventSourceEnum.COMBAT, creature.gameObject);
            encounterControllerCombat.GetComponent<BuffManager>().ProcessCounterAttackDamage(hit);
            Debug.Log($"COMBAT : {creature.name} hits back for {hit.Amount}");
            if (hit.Amount > 0)
            {
                CombatLogic.InflictsDamageToPlayer(hit);
            }
        }

        #endregion
    }
}
