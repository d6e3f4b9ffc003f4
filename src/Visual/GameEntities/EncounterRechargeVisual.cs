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
            if (_readyObject != null)
            {
                _readyObject.SetActive(!recharging);
            }
            if (_rechargingObject != null)
            {
                _rechargingObject.SetActive(recharging);
            }
        }
    }
}
