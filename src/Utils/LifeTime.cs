using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Destroys its GameObject once the lifespan set by SetLifespan has passed.
    /// </summary>
    public class LifeTime : MonoBehaviour
    {
        public void SetLifespan(float lifespan)
        {
            Destroy(gameObject, lifespan);
        }
    }
}
