/*
 * Groups the scene pieces of one entity's visual: its id, an effect object, a collider and the
 * visual controller. All of them are assigned in the inspector and exposed read-only.
 */
using Enums;
using UnityEngine;
using Visual.GameEntities;

namespace GameEntities
{
    public class GameEntityVisualSet : MonoBehaviour
    {
        [SerializeField] private GameEntityId _ID;
        [SerializeField] private GameObject _effectObject;
        [SerializeField] private Collider _collider;
        [SerializeField] private GameEntityVisualController _visualController;

        public GameEntityId ID { get => _ID; }
        public GameObject EffectObject { get => _effectObject; }
        public Collider Collider { get => _collider; }
        public GameEntityVisualController VisualController { get => _visualController; }
    }
}
