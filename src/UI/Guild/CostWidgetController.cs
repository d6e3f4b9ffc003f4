using Guild.Alchemy;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Guild
{
    /// <summary>
    /// One cost row: the item's icon and name, and "held/needed".
    /// </summary>
    public class CostWidgetController : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _amountText;

        public void Setup(RecipeIngredient ingredient, int held)
        {
            if (ingredient.Item == null)
            {
                return;
            }

            var entity = ingredient.Item.GameEntityReference;
            if (_iconImage != null)
            {
                _iconImage.sprite = entity != null ? entity.InventoryIconIllustration : null;
            }
            if (_nameText != null)
            {
                _nameText.text = entity != null
                    ? GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(entity.Name)
                    : ingredient.Item.name;
            }
            _amountText.text = $"{held}/{ingredient.Quantity}";
        }
    }
}
