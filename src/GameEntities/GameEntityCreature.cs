/*
 * Turns a game entity into a combat unit whose HP and armor live in a UnitStats object and are
 * read back as integers. The setters clamp each value to its matching max stat before writing it,
 * and SetUnitHP also refreshes a floating health number above the creature. SetLevel stores the
 * level and rebuilds the stats for it through UnitStatsBuillder. Only one health number is tracked
 * at a time: each update fades the old one, and OnDestroy fades any that remains.
 */
using Combat;
using DamageNumbersPro;
using Enums;
using UnityEngine;
using Stats;
using Visual.DamageNumbers;

namespace GameEntities
{
    public class GameEntityCreature : GameEntity, ICombatUnit
    {
        [SerializeField] protected UnitStats _unitStats;
        [SerializeField] protected DamageNumberSpawner _healthNumberSpawner;
        [SerializeField] private bool _isBoss;

        /// <summary>
        /// The health label currently on screen, or null. Only UpdateHealthNumber and
        /// ShutDownHealthNumber assign it.
        /// </summary>
        private DamageNumber _healthNumber;

        public UnitStats UnitStats { get => _unitStats; }
        public bool IsBoss => _isBoss;
        /// <summary>
        /// Any HP of zero or below counts as dead.
        /// </summary>
        public bool IsAlive => UnitHP > 0;
        public GameObject GameObject { get => gameObject; }
        public bool IsPlayer()
        {
            return false;
        }

        /// <summary>
        /// Stat values are floats, and the cast truncates toward zero, so 2.9 reads as 2.
        /// </summary>
        public int UnitHP { get => (int)_unitStats.GetValue(StatID.HP_CURRENT); }
        public int UnitAttack { get => 0; }
        public int UnitArmor { get => (int)_unitStats.GetValue(StatID.ARMOR_CURRENT); }

        private void OnDestroy()
        {
            ShutDownHealthNumber();
        }

        public void SetUnitArmor(int newArmorValue)
        {
            // Only the top is clamped: 12 against an ARMOR_MAX of 10 is stored as 10, while
            // negative values pass through unchanged.
            newArmorValue = Mathf.Min(newArmorValue, (int)_unitStats.GetValue(StatID.ARMOR_MAX));
            _unitStats.SetStat(StatID.ARMOR_CURRENT, newArmorValue);
        }

        public void SetUnitHP(int newHpValue)
        {
            // A negative value is stored as is, and IsAlive then reads false.
            newHpValue = Mathf.Min(newHpValue, (int)_unitStats.GetValue(StatID.HP_MAX));
            _unitStats.SetStat(StatID.HP_CURRENT, newHpValue);

            UpdateHealthNumber(newHpValue);
        }

        public void SubtractCombatCost(int costValue)
        {

        }

        public void SetLevel(int level)
        {
            // The level is stored before the rebuild, so GetLevel agrees with the stats built for
            // it.
            _level = level;
            SetupStats(level);
        }

        public void SetupStats(int level)
        {
            UnitStatsBuillder.BuildByLevel(_unitStats, level);
        }

        protected void UpdateHealthNumber(int newHpValue)
        {
            // Without a spawner the creature shows no health numbers at all.
            if (_healthNumberSpawner == null)
            {
                return;
            }

            // The previous label is faded first, so at most one is ever tracked.
            if (_healthNumber != null)
            {
                _healthNumber.FadeOut();
                _healthNumber = null;
            }

            // No label is shown at zero or full HP. With HP_MAX at 10, a value of 10 or 0 leaves
            // nothing, while 7 spawns a label reading 7, because UnitHP returns the stat just
            // stored by SetUnitHP.
            if (newHpValue <= 0 || newHpValue == (int)_unitStats.GetValue(StatID.HP_MAX))
            {
                return;
            }

            _healthNumber = _healthNumberSpawner.SpawnNumber(UnitHP.ToString(), gameObject.transform);
        }

        protected void ShutDownHealthNumber()
        {
            if (_healthNumber == null)
            {
                return;
            }

            _healthNumber.FadeOut();
            _healthNumber = null;
        }
    }
}
