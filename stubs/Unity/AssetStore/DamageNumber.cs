// Stand-in of the Damage Numbers Pro asset's DamageNumber (state only, nothing is drawn) for this game's console player.
using UnityEngine;

namespace DamageNumbersPro
{
    public class DamageNumber : MonoBehaviour
    {
        public bool permanent;
        public float lifetime = 2f;
        public float number;
        public string leftText = "";
        public Transform followedTarget;
        private float _spawnedAt;

        /// <summary>A copy of this prefab at position showing text (following target when given).</summary>
        public DamageNumber Spawn(Vector3 newPosition, string newText, Transform followedTransform = null)
        {
            DamageNumber spawned = Instantiate(this);
            spawned.transform.position = newPosition;
            spawned.leftText = newText;
            spawned.followedTarget = followedTransform;
            spawned._spawnedAt = Time.time;
            return spawned;
        }

        public DamageNumber Spawn(Vector3 newPosition, float newNumber, Transform followedTransform = null)
        {
            DamageNumber spawned = Spawn(newPosition, "", followedTransform);
            spawned.number = newNumber;
            return spawned;
        }

        /// <summary>Ends the number now (its fade is not drawn here).</summary>
        public void FadeOut() => Destroy(gameObject);

        private void Update()
        {
            if (!permanent && Time.time - _spawnedAt >= lifetime) Destroy(gameObject);
        }
    }
}
