using System.Collections.Generic;
using Cards.Shelves;
using Guild.Alchemy;
using Managers;
using UI.Guild;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GuildLibrary
{
    // The cost of a library entry, one row per item with what the guild holds
    // of it. The rows are the shared UI.Guild.CostWidgetController, at the
    // height the prefab is authored at.
    public class LibraryCostView : MonoBehaviour
    {
        [SerializeField] RectTransform _costArea;
        [SerializeField] CostWidgetController _costWidgetPrefab;

        readonly List<CostWidgetController> _widgets = new List<CostWidgetController>();

        public void Show(LibraryCost cost)
        {
            // Cleared first, so a null cost or a missing prefab leaves no rows from the previous
            // entry.
            Clear();

            if (cost == null || _costWidgetPrefab == null)
                return;

            ApplyGridCellHeight();

            var area = _costArea != null ? _costArea : (RectTransform)transform;
            foreach (var entry in cost.Entries)
            {
                // Entries with no item or no positive quantity get no row.
                if (entry.Item == null || entry.Quantity <= 0)
                    continue;

                var widget = Instantiate(_costWidgetPrefab, area);
                // Holdings are read once here. A later change in the guild's stock shows only
                // after another Show.
                widget.Setup(entry, GlobalManager.GuildLogic.GetItemQuantity(entry.Item.Id));
                _widgets.Add(widget);
            }
        }

        public void Clear()
        {
            foreach (var widget in _widgets)
            {
                if (widget == null)
                    continue;

                // Destroy only takes effect at the end of the frame. Unparenting first keeps the
                // grid from laying out the old rows beside the new ones.
                widget.transform.SetParent(null, false);
                Destroy(widget.gameObject);
            }
            _widgets.Clear();
        }

        // The grid's cell height is taken from the prefab, so the rows keep
        // their authored height.
        void ApplyGridCellHeight()
        {
            var grid = _costArea != null ? _costArea.GetComponent<GridLayoutGroup>() : null;
            if (grid == null)
                return;

            var height = ((RectTransform)_costWidgetPrefab.transform).rect.height;
            // A prefab with no height keeps the grid's own cell height.
            if (height > 0f)
                grid.cellSize = new Vector2(grid.cellSize.x, height);
        }
    }
}
