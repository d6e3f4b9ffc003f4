/*
 * Fills one cost row from a recipe ingredient. The icon and localized name come from the
 * ingredient item's game entity. The amount text is the caller's held count over the required
 * quantity, so 1 held of 3 needed shows "1/3". Nothing here compares the two numbers.
 */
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
            var entity = ingredient.Item.GameEntityReference;
            _iconImage.sprite = entity.InventoryIconIllustration;
            _nameText.text = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(entity.Name);
            _amountText.text = $"{held}/{ingredient.Quantity}";
        }
    }
}
