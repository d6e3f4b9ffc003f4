using Enums;
using Interaction;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Tags a group of UI buttons with an interaction category; while that category is not
    /// allowed (a tutorial step suppressing it), the buttons are not interactable.
    /// </summary>
    public class UIInteractionCategoryGroup : MonoBehaviour
    {
        private InteractionCategoryEnum _category;
        private bool _allowed = true;

        public void SetCategory(InteractionCategoryEnum category)
        {
            _category = category;
        }

        private void Update()
        {
            bool allowed = (InteractionController.AllowedCategories & _category) != 0;
            if (allowed == _allowed)
            {
                return;
            }
            _allowed = allowed;
            foreach (Button button in GetComponentsInChildren<Button>(true))
            {
                button.interactable = allowed;
            }
        }
    }
}
