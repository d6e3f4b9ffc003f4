/*
 * Five sources a damage event can come from: cards, combat, buffs, traits or sprouts.
 */
using Buffs.BuffBehaviours;
using Cards;
using Combat;
using Enums;
using UnityEngine;

namespace Events
{
    public enum DamageEventSourceEnum
    {
        CARDS,
        COMBAT,
        BUFF,
        TRAIT,
        SPROUT
    }
}
