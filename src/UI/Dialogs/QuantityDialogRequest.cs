using System;
using UnityEngine;

namespace UI.Dialogs
{
    /// <summary>
    /// What one use of the quantity dialog asks for: the item shown, its unit price, the most
    /// that may be chosen, and the budget the total may not pass (null: none).
    /// </summary>
    public class QuantityDialogRequest
    {
        public Sprite Icon;
        public string ItemName;
        public int UnitPrice;
        public int Max;
        public string ConfirmLabelKey;
        public string TotalLabelKey;
        public Sprite CurrencyIcon;
        public int? Budget;
        /// <summary>
        /// Runs with the chosen quantity after the dialog is hidden.
        /// </summary>
        public Action<int> OnConfirm;
    }
}
