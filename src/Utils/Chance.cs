/*
 * Rolls a percentage chance that grows or shrinks with the dungeon level and stays between a
 * minimum and a maximum. The static Success finds the component on a transform and rolls it, or
 * returns the caller's default when there is none.
 */
using Managers;
using UnityEngine;

namespace Utils
{
    public class Chance : MonoBehaviour
    {
        [SerializeField, Range(1, 100)] protected int _chance;
        [SerializeField, Range(-100, 100)] protected float _chancePerLevel;
        [SerializeField, Range(0, 100)] protected int _maxChance = 100;
        [SerializeField, Range(0, 100)] protected int _minChance;

        /// <summary>
        /// An object without the component returns successIfNoComponent, which is true by default.
        /// </summary>
        public static bool Success(Transform transform, bool successIfNoComponent = true)
        {
            if (!transform.TryGetComponent<Chance>(out var chance))
            {
                return successIfNoComponent;
            }

            return chance.Succeeds();
        }

        public virtual bool Succeeds()
        {
            // A chance that clamps to 0 never succeeds.
            return Random.Range(0f, 100f) < GetChance();
        }

        private float GetChance()
        {
            // Level 1 adds nothing. For example, a chance of 20 and 5 per level at level 3 gives
            // 20 + 2 × 5 = 30, before the clamp.
            return Mathf.Clamp(_chance + (GlobalManager.GameContext.DungeonLevel - 1) * _chancePerLevel, _minChance, _maxChance);
        }
    }
}
