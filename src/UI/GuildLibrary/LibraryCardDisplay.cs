using Cards;
using TMPro;
using UI.Hero;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GuildLibrary
{
    /// <summary>
    /// One library exhibit: a card shown in its area at a scale, with the state line and the
    /// research / upgrade buttons the library wires.
    /// </summary>
    public class LibraryCardDisplay : MonoBehaviour
    {
        [SerializeField] private RectTransform _area;
        [SerializeField] private CardUI _cardPrefab;
        [SerializeField][Min(0.01f)] private float _cardScale = 1f;
        [SerializeField] private TMP_Text _stateText;
        [SerializeField] private Button _researchButton;
        [SerializeField] private Button _upgradeButton;

        private CardUI _cardView;

        public RectTransform Area => _area;
        public CardUI CardPrefab => _cardPrefab;
        public float CardScale => _cardScale;
        /// <summary>
        /// The card shown; null before the first Show.
        /// </summary>
        public CardUI CardView => _cardView;
        public TMP_Text StateText => _stateText;
        public Button ResearchButton => _researchButton;
        public Button UpgradeButton => _upgradeButton;

        /// <summary>
        /// Shows the card, display only (no deck counter). With attachTooltips, resting the pointer
        /// on it opens its keyword explanations.
        /// </summary>
        public void Show(CardDefinition card, bool attachTooltips)
        {
            if (_cardView == null)
            {
                _cardView = Instantiate(_cardPrefab, _area);
                _cardView.name = "Card";
                _cardView.transform.localScale = new Vector3(_cardScale, _cardScale, 1f);
                // An exhibit is no roster card: a click must not build the deck.
                foreach (CardUIHandler handler in _cardView.GetComponentsInChildren<CardUIHandler>(true))
                {
                    handler.enabled = false;
                }
            }

            _cardView.SetupForDisplay(card);
            if (attachTooltips && !_cardView.TryGetComponent(out TooltipTrigger _))
            {
                _cardView.gameObject.AddComponent<TooltipTrigger>();
            }
        }
    }
}
