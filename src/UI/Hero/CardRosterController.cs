/*
 * Fills a UI area with the unlocked cards of one hero, sorted by action point cost and split into
 * pages, and lays each page out in two rows from the top-left corner. Selecting a roster or
 * turning a page clears the area, recounts the pages and spawns the cards of the current page.
 * OnPageChanged fires once that page is settled. Hovering a spawned card shows a tarot preview,
 * and when the generic tooltip or that preview belongs to a card in this area, a copy of the card
 * that takes no input is drawn on a shared focus layer above an overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cards;
using Cards.Progression;
using Enums;
using Heroes;
using Managers;
using UI.Positioning;
using UI.Tooltip;
using UnityEngine;

namespace UI.Hero
{
    /// <summary>
    /// Populates the fixed card roster area with config-authored card prefabs.
    /// </summary>
    public class CardRosterController : MonoBehaviour, IPaginationController
    {
		/// <summary>
		/// Gap between cards in unscaled units; it is multiplied by _cardScale during layout.
		/// </summary>
		[SerializeField] private float _cardSpacing = 20f;
		[SerializeField] private float _cardScale = 1f;
		[SerializeField] private GameObject _cardUIPrefab;
		[SerializeField] private RectTransform _cardUIArea;
        /// <summary>
        /// Values below 1 count as 1; the top row holds half a page, rounded up.
        /// </summary>
        [SerializeField] private int _cardsPerPage = 10;

        /// <summary>
        /// Handed to top-row cards through a lambda that reads this field each time it is called.
        /// </summary>
        [SerializeField]
        private UIAdaptivePlacement _topRowKeywordPopUp = new UIAdaptivePlacement(UIPositioningSide.Bottom, 10.0f);

        [SerializeField]
        private UIAdaptivePlacement _bottomRowKeywordPopUp = new UIAdaptivePlacement(UIPositioningSide.Top, 10.0f);

        [SerializeField]
        private CardTarotPreviewPlacement _tarotPreview = new CardTarotPreviewPlacement();

        [SerializeField]
        private Color _focusOverlayColor = CardFocusLayer.DefaultColor;

        [SerializeField, Min(0.0f)]
        private float _focusFadeSeconds = CardFocusLayer.DefaultFadeSeconds;

        /// <summary>
        /// Created on the first hover and then reused for every card.
        /// </summary>
        private CardTarotPreview _tarotPreviewView;
        private TooltipController _keywordPopUpPresenter;
        /// <summary>
        /// Card in this area that currently owns the generic tooltip, or null.
        /// </summary>
        private CardUI _popUpCard;
        /// <summary>
        /// Card currently focused; _focusCopy is its copy on the focus layer, and may be null while
        /// no layer exists.
        /// </summary>
        private CardUI _focusedCard;
        private CardUI _focusCopy;
        /// <summary>
        /// Looked up only while the field holds no reference at all, then shared by the preview and
        /// the focus copy.
        /// </summary>
        private CardFocusLayer _focusLayer;

		private HeroId _currentHeroId;
		private HeroDefinition _currentHeroDefinition;

        /// <summary>
        /// Index of the page currently shown, starting at 0.
        /// </summary>
        public int CurrentPage => _currentPage;
        private int _currentPage;

        /// <summary>
        /// Amount of pages the current roster is split into.
        /// </summary>
        public int TotalPages => _totalPages;
        private int _totalPages;

        public event Action OnPageChanged;

        private void OnEnable()
        {
            // The same controller instance is kept so that OnDisable unsubscribes from the one it
            // subscribed to.
            _keywordPopUpPresenter = TooltipManager.GetTooltipController(TooltipType.Generic);

            if (_keywordPopUpPresenter != null)
            {
                _keywordPopUpPresenter.OnOwnerChanged += HandleKeywordPopUpOwnerChanged;
            }
        }

        private void OnDisable()
        {
            if (_keywordPopUpPresenter != null)
            {
                _keywordPopUpPresenter.OnOwnerChanged -= HandleKeywordPopUpOwnerChanged;
            }

            _keywordPopUpPresenter = null;
            _popUpCard = null;

            if (_tarotPreviewView != null)
            {
                _tarotPreviewView.HideNow();
            }

            // Drops any focus copy and releases the focus layer, so no overlay stays up after the
            // roster is disabled.
            SetFocus(null);
        }

        private void ShowTarotPreview(CardUI card)
        {
            if (_tarotPreviewView == null)
            {
                if (ReferenceEquals(_focusLayer, null))
                {
                    _focusLayer = CardFocusLayer.For(_cardUIArea);
                }

                // The preview goes on the focus layer when there is one, so it sits beside the
                // focus copy; otherwise it goes on the parent of the card area.
                Transform parent = _focusLayer != null
                    ? _focusLayer.transform
                    : _cardUIArea.parent;

                _tarotPreviewView = CardTarotPreview.Create(
                    parent,
                    _cardUIPrefab.GetComponent<CardUI>(),
                    () => _tarotPreview);
                // Whenever the preview changes, focus is worked out again, so a card whose tarot
                // is visible keeps its focus copy.
                _tarotPreviewView.Changed += RefreshFocus;
            }

            _tarotPreviewView.Show(card, card.Definition, card.transform as RectTransform);
        }

        private void HideTarotPreview(CardUI card)
        {
            if (_tarotPreviewView != null)
            {
                _tarotPreviewView.Hide(card);
            }
        }

        private void HandleKeywordPopUpOwnerChanged(TooltipTrigger owner)
        {
            _popUpCard = null;

            // Only direct children of the card area count, so the focus copy and cards outside
            // this roster never become focus targets.
            if (_cardUIArea != null
                && owner != null
                && owner.TryGetComponent<CardUI>(out CardUI card)
                && card.transform.parent == _cardUIArea)
            {
                _popUpCard = card;
            }

            RefreshFocus();
        }

        private void RefreshFocus()
        {
            // The tooltip owner takes precedence; the card whose tarot is visible is used only
            // when no tooltip card is set.
            CardUI target = _popUpCard;

            if (target == null && _tarotPreviewView != null
                && _tarotPreviewView.VisibleOwner is CardUI previewCard
                && previewCard != null
                && previewCard.transform.parent == _cardUIArea)
            {
                target = previewCard;
            }

            SetFocus(target);
        }

        /// <summary>
        /// Focusing a card in the roster, states are:
        /// <list type="bullet">
        ///	<item>No card: destroy the focus copy and fade out the focus layer if a card was focused.</item>
		///	<item>Card given:<br/>
        ///		<list type="number">
        ///		<item>The focus layer is held with the overlay color.</item>
        ///		<item>A copy of the card is placed on the focus layer, above the overlay; it takes no input.</item>
        ///		</list>
		///	</item>
        ///	</list>
        /// </summary>
        private void SetFocus(CardUI card)
        {
            // Returns early when both are null, or when the same card already has a copy; the same
            // card with no copy is tried again, for example after the layer was missing.
            if (card == _focusedCard && (card == null || _focusCopy != null))
            {
                return;
            }
	
            if (_focusCopy != null)
            {
                Destroy(_focusCopy.gameObject);
            }
	
            _focusCopy = null;
            // The layer is released only when a card had been focused, so clearing an unfocused
            // roster starts no fade.
            bool hadFocus = _focusedCard != null;
	
            _focusedCard = card;
	
            if (card == null)
            {
                if (hadFocus && _focusLayer != null)
                {
                    _focusLayer.Release(this, _focusFadeSeconds);
                }
	
                return;
            }
	
            if (ReferenceEquals(_focusLayer, null))
            {
                _focusLayer = CardFocusLayer.For(_cardUIArea);
            }
	
            // With no layer the card stays recorded as focused but gets no copy, so a later call
            // for the same card tries again.
            if (_focusLayer == null)
            {
                return;
            }
	
            // Hold and Release are passed this component as the holder of the layer.
            _focusLayer.Hold(this, _focusOverlayColor, _focusFadeSeconds);
            _focusCopy = CreateFocusCopy(card);
		}

        private CardUI CreateFocusCopy(CardUI card)
        {
            // Keeps the world position, so the copy appears over the card it was made from.
            CardUI focusCopy = Instantiate(card, _focusLayer.transform, true);
            focusCopy.name = card.name + "_Focus";

            CardFocusLayer.CentreAnchors(focusCopy.transform as RectTransform);

            if (!focusCopy.TryGetComponent<CanvasGroup>(out CanvasGroup canvasGroup))
            {
                canvasGroup = focusCopy.gameObject.AddComponent<CanvasGroup>();
            }

            // The copy lets pointer events through and its handlers are turned off, so it neither
            // takes the hover from the real card beneath it nor reacts to clicks.
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;

            foreach (CardUIHandler handler in focusCopy.GetComponentsInChildren<CardUIHandler>(true))
            {
                handler.enabled = false;
            }

            focusCopy.SetupByDefinition(card.Definition);
            // Last sibling, so it is drawn above the overlay and anything else already on the
            // layer.
            focusCopy.transform.SetAsLastSibling();

            return focusCopy;
        }

        /// <summary>
        /// Only stores the hero; SelectHeroRoster applies it.
        /// </summary>
        public void SetCurrentHero(HeroId heroId)
        {
            _currentHeroId = heroId;
        }

        public void SelectHeroRoster()
        {
            SetHeroCards(_currentHeroId);
        }

        public void SelectCommonRoster()
        {
            SetHeroCards(HeroId.COMMON);
        }

        public void SetHeroCards(HeroId heroId)
        {
            SetHeroCards(HeroManager.GetHeroDefinition(heroId));
        }

		public void SetHeroCards(HeroDefinition heroDefinition)
		{
			ClearCardUI();
			_currentHeroDefinition = heroDefinition;
            // Resets to page 0 without notifying; PopulateCardRoster sends the notification once
            // the page count is known.
            UpdateCurrentPage(0, false);
			PopulateCardRoster();
		}

        /// <summary>
        /// Shows the next page of the roster, if there is one.
        /// </summary>
        public void NextPage()
        {
            // With zero pages, 0 >= -1 holds and nothing happens.
            if (_currentPage >= _totalPages - 1)
            {
                return;
            }

            UpdateCurrentPage(_currentPage + 1, false);
            PopulateCardRoster();
        }

        /// <summary>
        /// Shows the previous page of the roster, if there is one.
        /// </summary>
        public void PreviousPage()
        {
            if (_currentPage > 0)
            {
                UpdateCurrentPage(_currentPage - 1, false);
                PopulateCardRoster();
            }
        }

        private void PopulateCardRoster()
        {
            ClearCardUI();

            // No hero means zero pages and page 0, and listeners are still notified.
            if (_currentHeroDefinition == null)
            {
                _totalPages = 0;
                UpdateCurrentPage(0);
                return;
            }

            // Resolved copies (not the database assets) so a card unlocked in-game shows its new numbers.
            List<CardDefinition> cards = GlobalManager.CardDatabase.GetCardsByHero(_currentHeroDefinition.HeroId)
                .Where(cardDefinition => CardCollection.IsUnlocked(cardDefinition.CardId))
                .Select(cardDefinition => CardCollection.GetResolved(cardDefinition.CardId))
                .OrderBy(cardDefinition => cardDefinition.ActionPointCost)
                .ToList();

            // For example, 23 cards at 10 per page give ceil(2.3) = 3 pages, and page 2 shows 3
            // cards.
            int cardsPerPage = Mathf.Max(1, _cardsPerPage);
            _totalPages = cards.Count == 0 ? 0 : Mathf.CeilToInt(cards.Count / (float)cardsPerPage);

            if (_totalPages == 0)
            {
                UpdateCurrentPage(0);
                return;
            }

            // Clamping keeps the page in range when the roster has shrunk since the last page was
            // chosen.
            UpdateCurrentPage(Mathf.Clamp(_currentPage, 0, _totalPages - 1), false);

            IEnumerable<CardDefinition> pageCards = cards
                .Skip(_currentPage * cardsPerPage)
                .Take(cardsPerPage);

            List<RectTransform> spawnedCards = new List<RectTransform>();

            foreach (CardDefinition cardDefinition in pageCards)
            {
                TryAddSpawnedCard(cardDefinition, spawnedCards);
            }

            // Notifies only after spawning, so listeners read the final page and page total.
            UpdateCurrentPage(_currentPage);

            if (spawnedCards.Count == 0)
            {
                return;
            }

            // For 10 cards per page, the top row holds ceil(5.0) = 5 cards; for 7 it holds 4.
            PositionCardsInTwoRowsFromUpperLeft(spawnedCards, Mathf.CeilToInt(cardsPerPage * 0.5f));
        }

        /// <summary>
        /// A card that fails to spawn is skipped, so a page can lay out fewer cards than it holds.
        /// </summary>
        private void TryAddSpawnedCard(CardDefinition cardDefinition, List<RectTransform> spawnedCards)
        {
            CardUI cardUI = SpawnCardFromSource(cardDefinition);

            if (cardUI == null)
            {
                return;
            }

            if (cardUI.transform is not RectTransform cardRect)
            {
                return;
            }

            ConfigureSpawnedCardRect(cardRect);
            spawnedCards.Add(cardRect);
        }

		/// <summary>
		/// Anchor and pivot sit at the top-left, so anchoredPosition is the offset from the area's
		/// top-left corner to the card's top-left corner.
		/// </summary>
		private void ConfigureSpawnedCardRect(RectTransform cardRect)
		{
			cardRect.anchorMin = new Vector2(0f, 1f);
			cardRect.anchorMax = new Vector2(0f, 1f);
			cardRect.pivot = new Vector2(0f, 1f);
			cardRect.localScale = new Vector3(_cardScale, _cardScale, cardRect.localScale.z);
		}

        private void PositionCardsInTwoRowsFromUpperLeft(List<RectTransform> spawnedCards, int cardsPerRow)
        {
            // Cards after the first cardsPerRow go to the second row.
            int topRowCount = Mathf.Min(spawnedCards.Count, cardsPerRow);
            float scaledSpacing = _cardSpacing * _cardScale;
            float rowHeight = 0f;

            for (int i = 0; i < topRowCount; i++)
            {
                // The second row starts below the tallest card of the top row.
                rowHeight = Mathf.Max(rowHeight, spawnedCards[i].rect.height * _cardScale);
            }

            float[] xPosition = new float[2];
            // For example, 200-unit cards at scale 1 with spacing 20 put the second row at y =
            // -220.
            float[] yPosition = { 0f, -(rowHeight + scaledSpacing) };

            for (int i = 0; i < spawnedCards.Count; i++)
            {
                int rowIndex = i >= topRowCount ? 1 : 0;
                float scaledCardWidth = spawnedCards[i].rect.width * _cardScale;

                spawnedCards[i].anchoredPosition = new Vector2(xPosition[rowIndex], yPosition[rowIndex]);
                // Depth drops by 0.01 for each index in the list.
                spawnedCards[i].localPosition = new Vector3(
                    spawnedCards[i].localPosition.x,
                    spawnedCards[i].localPosition.y,
                    -i * 0.01f);

                // For example, cards 150 wide with spacing 20 are placed at x = 0, 170 and 340.
                xPosition[rowIndex] += scaledCardWidth + scaledSpacing;

                if (spawnedCards[i].TryGetComponent<CardUI>(out CardUI cardUI))
                {
                    // Top-row cards use the bottom-side placement and bottom-row cards the
                    // top-side placement.
                    if (rowIndex == 0)
                    {
                        cardUI.SetKeywordPopUpPlacement(() => _topRowKeywordPopUp);
                    }
                    else
                    {
                        cardUI.SetKeywordPopUpPlacement(() => _bottomRowKeywordPopUp);
                    }
                }
            }
        }

		private CardUI SpawnCardFromSource(CardDefinition cardDefinition)
		{
			GameObject cardUIObject = Instantiate(_cardUIPrefab, _cardUIArea);
			CardUI cardUI = cardUIObject.GetComponent<CardUI>();

			// The object created for the card remains in the area until the next clear.
			if (cardUI == null)
			{
				Debug.LogError("CardUIPrefab is missing the CardUI component.");
				return null;
			}

			cardUI.SetupByDefinition(cardDefinition);
			// The tarot preview is shown from these hover events.
			cardUI.HoverEntered += ShowTarotPreview;
			cardUI.HoverExited += HideTarotPreview;
			return cardUI;
		}

        private void UpdateCurrentPage(int page, bool notify = true)
        {
            _currentPage = page;

            if (notify)
            {
                OnPageChanged?.Invoke();
            }
        }

		/// <summary>
		/// The tooltip card, preview and focus copy refer to cards in the area, so they are reset
		/// before those cards go.
		/// </summary>
		private void ClearCardUI()
		{
			_popUpCard = null;

			if (_tarotPreviewView != null)
			{
				_tarotPreviewView.HideNow();
			}

			SetFocus(null);

			for (int i = _cardUIArea.childCount - 1; i >= 0; i--)
			{
				// Destroy takes effect at the end of the frame, so the old cards are still
				// children while a new page spawns; layout uses the spawned list, not the area's
				// children.
				Destroy(_cardUIArea.GetChild(i).gameObject);
			}
		}
    }
}
