/*
 * Runs a single modal quantity picker. Open fills the labels from a QuantityDialogRequest and
 * starts at quantity 1. Every button press and typed edit goes through SetQuantity, which clamps
 * the value, recomputes the total and sets which buttons are interactable. Close clears the
 * request before it calls the request's confirm callback. The stored request is the shared state:
 * while it is non-null the dialog counts as open, and new requests are refused.
 */
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Dialogs
{
    /// <summary>
    /// Modal dialog choosing a quantity of an item at a unit price: minus / plus / max buttons
    /// or a typed number, the total shown, and confirm allowed only for 1..Max with the total
    /// inside the budget.
    /// </summary>
    public class QuantityDialogController : MonoBehaviour
    {
        [SerializeField] private GameObject _dialogRoot;
        [SerializeField] private Image _iconImage;
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _unitPriceText;
        [SerializeField] private TMP_InputField _quantityField;
        [SerializeField] private TMP_Text _totalText;
        [SerializeField] private TMP_Text _budgetText;
        [SerializeField] private Image _currencyImage;
        [SerializeField] private Button _minusButton;
        [SerializeField] private Button _plusButton;
        [SerializeField] private Button _maxButton;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private TMP_Text _confirmLabel;
        [SerializeField] private Button _cancelButton;

        /// <summary>
        /// Non-null only between Open and Close. SetQuantity and AffordableMax read it unguarded,
        /// so they rely on the dialog being open when its controls fire.
        /// </summary>
        private QuantityDialogRequest _request;
        private int _quantity;

        public bool IsOpen => _request != null;

        private void Awake()
        {
            _minusButton.onClick.AddListener(() => SetQuantity(_quantity - 1));
            _plusButton.onClick.AddListener(() => SetQuantity(_quantity + 1));
            _maxButton.onClick.AddListener(() => SetQuantity(AffordableMax()));
            _quantityField.onValueChanged.AddListener(OnQuantityTyped);
            _confirmButton.onClick.AddListener(() => Close(true));
            _cancelButton.onClick.AddListener(() => Close(false));
            // Hidden at start, so nothing shows until the first Open.
            _dialogRoot.SetActive(false);
        }

        /// <summary>
        /// Shows the dialog at quantity 1. A request while another is open is refused.
        /// </summary>
        public void Open(QuantityDialogRequest request)
        {
            if (IsOpen)
            {
                Debug.LogWarning("QUANTITY DIALOG : Refused a request, another one is open", this);
                return;
            }

            _request = request;
            _iconImage.sprite = request.Icon;
            _currencyImage.sprite = request.CurrencyIcon;
            _nameText.text = request.ItemName;
            _unitPriceText.text = request.UnitPrice.ToString();
            // With no budget, the budget label is blank and every quantity counts as affordable in
            // SetQuantity.
            _budgetText.text = request.Budget.HasValue ? request.Budget.Value.ToString() : string.Empty;
            _confirmLabel.text = Localize(request.ConfirmLabelKey);

            // Becoming the last sibling draws the dialog above the other children of its parent.
            _dialogRoot.transform.SetAsLastSibling();
            _dialogRoot.SetActive(true);
            // Going through SetQuantity, rather than writing the field directly, also refreshes
            // the total and the button states for the new request.
            SetQuantity(1);
        }

        /// <summary>
        /// The most the budget pays for, within Max.
        /// </summary>
        private int AffordableMax()
        {
            // With no budget, or a price of zero or less, the budget never limits the quantity, so
            // Max is the ceiling.
            if (!_request.Budget.HasValue || _request.UnitPrice <= 0)
            {
                return _request.Max;
            }
            // Example: budget 25, price 10 and Max 5 give 25 / 10 = 2 by integer division, which
            // stays 2 after clamping. A budget below one unit price still yields 1, which
            // SetQuantity then marks as unaffordable.
            return Mathf.Clamp(_request.Budget.Value / _request.UnitPrice, 1, _request.Max);
        }

        private void OnQuantityTyped(string text)
        {
            // Text that is not an integer, such as an empty field mid-edit, is ignored. The
            // equality check stops the loop when SetQuantity writes the clamped number back into
            // the field.
            if (int.TryParse(text, out int typed) && typed != _quantity)
            {
                SetQuantity(typed);
            }
        }

        private void SetQuantity(int quantity)
        {
            // The upper bound is at least 1, so a Max of 0 or less still leaves quantity 1. Typing
            // 999 with Max 5 snaps to 5, and typing 0 snaps to 1.
            _quantity = Mathf.Clamp(quantity, 1, Mathf.Max(1, _request.Max));
            // Example: 3 at a price of 10 gives 30, which is affordable only when there is no
            // budget or the budget is at least 30.
            int total = _quantity * _request.UnitPrice;
            bool affordable = !_request.Budget.HasValue || total <= _request.Budget.Value;

            // The field is written only when its text differs. When the write triggers
            // OnQuantityTyped, that handler finds the same number and stops.
            if (_quantityField.text != _quantity.ToString())
            {
                _quantityField.text = _quantity.ToString();
            }
            _totalText.text = Localize(_request.TotalLabelKey) + " " + total;
            _minusButton.interactable = _quantity > 1;
            _plusButton.interactable = _quantity < _request.Max;
            // A Max below 1 keeps confirm disabled even though the quantity shows 1.
            _confirmButton.interactable = affordable && _request.Max >= 1;
        }

        private void Close(bool confirmed)
        {
            // The request and quantity are copied and the dialog is cleared before the callback
            // runs, so the callback can open a new request without it being refused.
            QuantityDialogRequest request = _request;
            int quantity = _quantity;
            _request = null;
            _dialogRoot.SetActive(false);

            if (confirmed)
            {
                request.OnConfirm(quantity);
            }
        }

        private static string Localize(string key)
        {
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(key);
        }
    }
}
