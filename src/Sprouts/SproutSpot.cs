using DungeonTiles;
using Encounters;
using Helpers;
using TMPro;
using UnityEngine;

namespace Sprouts
{
    /// <summary>
    /// A place of a room where a sprout can be planted. While a sprout card picks its spot, the spot's selector shows
    /// (clickable when selectable) with a ghost of the sprout.
    /// </summary>
    public class SproutSpot : MonoBehaviour
    {
        [SerializeField] private GameObject _selector;
        [SerializeField] private TMP_Text _selectorText;

        private bool _selectable;

        public DungeonTileRoom Room => GetComponentInParent<DungeonTileRoom>(true);
        public bool Selectable => _selectable;
        public Transform GhostAnchor => transform;

        /// <summary>
        /// True once a sprout stands on the spot, withered or not.
        /// </summary>
        public bool IsOccupied => GetComponentsInChildren<EncounterController>(true).Length > 0;

        /// <summary>
        /// The spot whose selector is (or holds) the clicked object.
        /// </summary>
        public static bool TryGetFromSelector(GameObject selectorObject, out SproutSpot spot)
        {
            spot = selectorObject.GetComponentInParent<SproutSpot>(true);
            return spot != null && selectorObject.transform.IsChildOf(spot._selector.transform);
        }

        public void ShowSelector(bool shown, bool interactable)
        {
            _selectable = shown && interactable;
            _selector.SetActive(shown);
            DungeonTileHelper.SetClickTarget(_selector, _selectable);
            OnGhostChanged();
        }

        /// <summary>
        /// Tells on the selector which ghost stands on the spot and whether it can be chosen.
        /// </summary>
        public void OnGhostChanged()
        {
            Transform anchor = GhostAnchor;
            string ghost = anchor.childCount > 0 ? anchor.GetChild(anchor.childCount - 1).name : "";
            _selectorText.SetText(ghost + (_selectable ? "" : " (blocked)"));
        }
    }
}
