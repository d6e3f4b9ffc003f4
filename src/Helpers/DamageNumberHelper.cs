using DamageNumbersPro;
using Enums;
using Stats;
using UnityEngine;
using Visual.DamageNumbers;

namespace Helpers
{
    /// <summary>
    /// Floating numbers: each is logged and shown by a spawner (the event's own, else the
    /// scene's spawner of that kind).
    /// </summary>
    public static class DamageNumberHelper
    {
        /// <summary>The text shown by the event's spawner (else the scene's damage spawner) at the transform.</summary>
        public static DamageNumber SpawnDamageNumber(GameObject eventObject, string text, Transform at)
        {
            DamageNumberSpawner spawner = eventObject != null ? eventObject.GetComponentInChildren<DamageNumberSpawner>(true) : null;
            if (spawner == null)
            {
                spawner = DamageNumberSpawner.Get(DamageNumberSpawnerId.DAMAGE_3D);
            }
            return Spawn(spawner, text, at, true);
        }

        /// <summary>A resource gain: the amount with the resource's label, e.g. "+2 AP".</summary>
        public static DamageNumber SpawnDamageNumber(GameObject eventObject, string amountText, Transform at, ResourceTypeEnum resourceType)
        {
            int.TryParse(amountText, out int amount);
            return SpawnDamageNumber(eventObject, "+" + amountText + " " + GlobalLabels.GetTranslatedLabel(resourceType, amount), at);
        }

        /// <summary>
        /// An action point gain, with an optional text above it; a persistent number follows the
        /// transform.
        /// </summary>
        public static DamageNumber SpawnActionPointNumber3D(Transform at, int amount, bool persistentNumber, string upperText = null)
        {
            string text = "+" + amount + " " + GlobalLabels.GetTranslatedLabel(ResourceTypeEnum.ACTION_POINTS, amount);
            if (!string.IsNullOrEmpty(upperText))
            {
                text = upperText + " " + text;
            }
            return Spawn(DamageNumberSpawner.Get(DamageNumberSpawnerId.ACTION_POINTS_3D), text, at, persistentNumber);
        }

        public static DamageNumber SpawnHealingNumber3D(Transform at, int amount, bool persistentNumber)
        {
            string text = "+" + amount + " " + GlobalLabels.GetTranslatedLabel(StatID.HP_CURRENT);
            return Spawn(DamageNumberSpawner.Get(DamageNumberSpawnerId.HEALING_3D), text, at, persistentNumber);
        }

        /// <summary>A message of a UI widget, shown by the widget's own spawner.</summary>
        public static DamageNumber SpawnDamageNumberUI(DamageNumberSpawner spawner, string text)
        {
            return Spawn(spawner, text, spawner.transform, true);
        }

        private static DamageNumber Spawn(DamageNumberSpawner spawner, string text, Transform at, bool follow)
        {
            Debug.Log($"DAMAGE NUMBER : {text}");
            return spawner.SpawnNumber(text, at, follow);
        }
    }
}
