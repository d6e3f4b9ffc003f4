/*
 * A creature that carries a fixed damage value, at least 1 in the inspector, and can show that
 * value on its dungeon card icon.
 */
using Combat;
using Enums;
using UnityEngine;

namespace GameEntities
{
    public class GameEntityTrap : GameEntityCreature
    {
        [Tooltip("Show the damage over this trap's icon on a dungeon card. The icon prefab needs a value text.")]
        [SerializeField] private bool _showDamageOnCardIcon;
        [SerializeField, Min(1)] private int _damage = 1;

        public int Damage { get => _damage; }

        public override bool TryGetCardIconValue(out int value)
        {
            // The damage is always written out, but only the inspector flag decides whether the
            // caller draws it.
            value = _damage;
            return _showDamageOnCardIcon;
        }
    }
}
