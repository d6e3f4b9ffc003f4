using Cards;
using Cards.Passives;
using Events;
using Managers;
using Player;
using UnityEngine;

namespace Combat
{
    /// <summary>
    /// Shared logic for damage dealt to the player.
    /// </summary>
    public static class CombatLogic
    {
        public static void InflictsDamageToPlayer(Damage damage)
        {
            InflictsDamage(damage, GlobalManager.GameContext.PlayerInstance);
        }

        /// <summary>
        /// Buffs change the hit first, then a lethal hit may be lowered by a passive card in hand;
        /// the HP is set, DamageDealt raised, and PlayerDefeat when the hit brings HP to 0.
        /// </summary>
        public static void InflictsDamage(Damage damage, PlayerInstance player)
        {
            GameEventDispatcher.InvokeOnBeforePlayerTakeDamage(new BeforePlayerTakeDamageEvent(damage));
            int currentHp = player.UnitHP;
            damage.Amount = Mathf.Max(0, damage.Amount);
            if (damage.Amount >= currentHp && currentHp > 0)
            {
                damage.Amount -= PreventLethalDamage(damage.Amount, currentHp);
            }

            player.SetUnitHP(currentHp - damage.Amount);
            Debug.Log($"COMBAT LOGIC : player takes {damage.Amount} {damage.Type} damage from {damage.Source} (HP {currentHp} -> {player.UnitHP})");
            GameEventDispatcher.InvokeOnDamageDealt(new DamageDealtEvent(player.gameObject, true, damage));

            // Only the hit that brings the player down raises the defeat.
            if (currentHp > 0 && player.UnitHP <= 0)
            {
                Debug.Log("COMBAT LOGIC : player defeated");
                GameEventDispatcher.InvokeOnPlayerDefeat(new PlayerDefeatEvent());
            }
        }

        /// <summary>
        /// The first passive card in hand whose effect prevents lethal damage and pays for it.
        /// </summary>
        private static int PreventLethalDamage(int hpDamage, int currentHp)
        {
            foreach (Card card in GlobalManager.PlayerDeckManager.GetHandCardList())
            {
                if (card is PassiveCard passiveCard && passiveCard.PassiveEffect is ILethalDamagePrevention prevention)
                {
                    int prevented = prevention.TryPrevent(passiveCard, hpDamage, currentHp);
                    if (prevented > 0)
                    {
                        return prevented;
                    }
                }
            }
            return 0;
        }
    }
}
