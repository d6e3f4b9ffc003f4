// Stand-in of the Damage Numbers Pro asset's DamageNumber (state only, nothing is drawn) for this game's console player.
using UnityEngine;

namespace DamageNumbersPro
{
    public class DamageNumber : MonoBehaviour
    {
        public float lifetime = 2f;
        private float m_SpawnedAt;

        /// <summary>A copy of this prefab at position (its text and the target it follows are not drawn here).</summary>
        public DamageNumber Spawn(Vector3 newPosition, string newText, Transform followedTransform = null)
        {
            DamageNumber spawned = Instantiate(this);
            spawned.transform.position = newPosition;
            spawned.m_SpawnedAt = Time.time;
            return spawned;
        }

        /// <summary>Ends the number now (its fade is not drawn here).</summary>
        public void FadeOut() => Destroy(gameObject);

        private void Update()
        {
            if (Time.time - m_SpawnedAt >= lifetime) Destroy(gameObject);
        }
    }
}
