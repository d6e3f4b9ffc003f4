using UnityEngine;

namespace Visual.GameEntities
{
    /// <summary>
    /// Switches an interact entity between its ready and recharging poses.
    /// </summary>
    public class EncounterRechargeVisual : MonoBehaviour
    {
        [SerializeField] private GameObject _readyObject;
        [SerializeField] private GameObject _rechargingObject;

        public void SetRecharging(bool recharging)
        {
            _readyObject.SetActive(!recharging);
            _rechargingObject.SetActive(recharging);
        }
    }
}
