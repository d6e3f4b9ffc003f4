/*
 * Passive-card hook given incoming HP damage and current HP that returns an integer result.
 */
using UnityEngine;

namespace Cards.Passives
{
    public interface ILethalDamagePrevention
    {
        public int TryPrevent(PassiveCard card, int hpDamage, int currentHp);
    }
}
