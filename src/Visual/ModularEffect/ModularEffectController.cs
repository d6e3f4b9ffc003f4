using Interaction;
using UnityEngine;

namespace Visual.ModularEffect
{
    /// <summary>
    /// Plays an object's going-away effect (a card burning) and destroys the object at its end.
    /// Higher speeds end sooner. From the effect's start the object takes no more pointer input.
    /// </summary>
    public class ModularEffectController : MonoBehaviour
    {
        [SerializeField] private float _duration = 0.5f;

        public void ActivateEffect(float speed)
        {
            foreach (var interactionController in GetComponentsInChildren<InteractionController>(true))
                interactionController.enabled = false;
            foreach (var collider in GetComponentsInChildren<Collider>(true))
                collider.enabled = false;

            Destroy(gameObject, _duration / Mathf.Max(0.01f, speed));
        }
    }
}
