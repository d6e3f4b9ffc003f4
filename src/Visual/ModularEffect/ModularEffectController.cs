using UnityEngine;

namespace Visual.ModularEffect
{
    /// <summary>
    /// Plays an object's going-away effect (a card burning) and destroys the object at its end.
    /// Higher speeds end sooner.
    /// </summary>
    public class ModularEffectController : MonoBehaviour
    {
        [SerializeField] private float _duration = 0.5f;

        public void ActivateEffect(float speed)
        {
            Destroy(gameObject, _duration / Mathf.Max(0.01f, speed));
        }
    }
}
