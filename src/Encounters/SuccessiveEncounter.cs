using UnityEngine;

namespace Encounters
{
    /// <summary>
    ///  SuccessiveEncounter : When assigned to an encounter gameobject, make sure the node rolls again immediately after the encounter is triggered.
    /// </summary>
    public class SuccessiveEncounter : MonoBehaviour
    {
        /// <summary>
        /// This has no logic of its own; it only exposes the two prefabs assigned in the Inspector.
        /// </summary>
        [SerializeField] private GameObject _encounterControllerPrefab;
        [SerializeField] private GameObject _gameEntityPrefab;
        /// <summary>
        /// get _encounterControllerPrefab
        /// </summary>
        public GameObject EncounterControllerPrefab
        {
            get { return _encounterControllerPrefab; }
        }
        /// <summary>
        /// get _gameEntityPrefab
        /// </summary>
        public GameObject GameEntityPrefab
        {
            get { return _gameEntityPrefab; }
        }
    }
}
