/*
 * Holds the event prefabs an object can spawn: one on trigger, one on fail and one on defeat. The
 * trigger prefab is stored in the field named for entering.
 */
using UnityEngine;

namespace GameEvents
{
    public class GameEventReference : MonoBehaviour
    {
        [SerializeField]
        private GameObject _gameEventPrefabOnEnter;

        [SerializeField]
        private GameObject _gameEventPrefabOnFail;

        [SerializeField]
        private GameObject _gameEventPrefabOnDefeat;

        public GameObject GameEventPrefabOnTrigger => _gameEventPrefabOnEnter;

        public GameObject GameEventPrefabOnFail => _gameEventPrefabOnFail;

        public GameObject GameEventPrefabOnDefeat => _gameEventPrefabOnDefeat;

    }
}
