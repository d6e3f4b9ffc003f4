/*
 * Displays one card definition: illustration, body art, localized type, name and description, cost
 * bubble, and exhaust and upgrade marks. SetupByDefinition serves deck cards: it subscribes to
 * deck count changes and shows a count, counter and lock overlay from the current count.
 * SetupForDisplay unsubscribes and hides those overlays for copies shown elsewhere, and both fill
 * the visuals through ApplyDefinition. Texts are rewritten on language change, and on enable when
 * the locale changed while the card was disabled. Pointer enter and exit are raised as events, and
 * an exit is also raised when the card is disabled while hovered.
 */
using System;
using Cards;
using Cards.Upgrades;
using Enums;
using Events;
using Managers;
using Stats;
using TMPro;
using UI.Positioning;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace UI.Hero
{
    public class CardUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] protected Image _bodyImage;
        /// <summary>Body used when the card's definition is a Tarot, so Tarots are recognisable at a glance.</summary>
        [SerializeField] protected Texture2D _tarotBodyTexture;
        [SerializeField] protected Image _illustrationImage;
        [SerializeField] protected TMP_Text _typeText;
        [SerializeField] protected TMP_Text _nameText;
        [SerializeField] protected TMP_Text _descriptionText;
        [SerializeField] protected TMP_Text _apCostText;
        [SerializeField] protected GameObject _apCostBubble;
        [SerializeField] protected GameObject _hpCostBubble;
        [SerializeField] protected GameObject _exhaustObject;
        [SerializeField] protected TMP_Text _upgradeMarkText;
        [SerializeField] protected GameObject _lockOverlay;
        [SerializeField] protected GameObject _counterOverlay;
        [SerializeField] protected TMP_Text _limitText;
        [SerializeField] private UIAdaptivePositioning _keywordPopUpPositioning;

        protected CardDefinition _definition;
        protected CardId _cardId;
        protected CardTagEnum _cardTag;
        protected int _pointCost;
        protected bool _hpAsCost;
        protected int _maxPerDeck;
        protected bool _explainsKeywords;
        private bool _hovered;
        protected bool _registeredToEvents;
        /// <summary>
        /// Locale the texts were last written in. OnEnable compares it because language events
        /// aren't received while disabled.
        /// </summary>
        private Locale _textLocale;
        protected bool _isVisualEnabled = true;
        // The sprites the two Set...Texture methods made last, destroyed when the next ones replace them.
        private Sprite _illustrationSprite;
        private Sprite _bodySprite;

        /// <summary>Definition behind the card, exposed so a tarot preview can reuse it.</summary>
        public CardDefinition Definition => _definition;
        public CardId CardId => _cardId;
        public CardTagEnum CardTag => _cardTag;
        public int PointCost => _pointCost;
        public bool ExplainsKeywords => _explainsKeywords;

        public event Action<CardUI> HoverEntered;
        public event Action<CardUI> HoverExited;

        private void OnEnable()
        {
            GameEventDispatcher.OnLanguageChanged += OnLanguageChanged;
            // Language events are missed while disabled, so the texts are refreshed here if the
            // selected locale differs from the one they were written in.
            if (_definition != null && _textLocale != LocalizationSettings.SelectedLocale)
            {
                WriteTexts();
            }
        }

        private void OnLanguageChanged(LanguageChangedEvent changedEvent)
        {
            if (_definition != null)
            {
                WriteTexts();
            }
        }

        /// <summary>
        /// Needs _definition to be set, and records the locale so OnEnable can tell whether the
        /// texts are stale.
        /// </summary>
        private void WriteTexts()
        {
            SetTypeText(_definition.CardType);
            SetName(_definition.Title);
            SetDescription(_definition);
            _textLocale = LocalizationSettings.SelectedLocale;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _hovered = true;
            HoverEntered?.Invoke(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            EndHover();
        }

        /// <summary>
        /// HoverExited is raised only after a matching enter, so an exit followed by a disable
        /// doesn't report it twice.
        /// </summary>
        private void EndHover()
        {
            if (!_hovered)
            {
                return;
            }
            _hovered = false;
            HoverExited?.Invoke(this);
        }

        private void OnDisable()
        {
            // A card disabled under the pointer gets no pointer exit, so the hover is ended here.
            EndHover();
            GameEventDispatcher.OnLanguageChanged -= OnLanguageChanged;
            // The deck count subscription is dropped here and its flag reset. Enabling again
            // doesn't restore it; only another SetupByDefinition does.
            if (_registeredToEvents)
            {
                CardEvents.OnCardDeckCounterChange -= HandleCardDeckCountChange;
                _registeredToEvents = false;
            }
        }

        private void OnDestroy()
        {
            GameEventDispatcher.OnLanguageChanged -= OnLanguageChanged;
            if (_registeredToEvents)
            {
                CardEvents.OnCardDeckCounterChange -= HandleCardDeckCountChange;
                _registeredToEvents = false;
            }
        }

        private void HandleCardDeckCountChange(CardId cardId, int cardAmount)
        {
            // Unity's overloaded null check makes an event that reaches a destroyed card return
            // early, and events for other card ids are ignored.
            if (this == null || cardId != _cardId)
            {
                return;
            }
            // A card missing any of the three overlay objects shows no deck count.
            if (_counterOverlay == null || _lockOverlay == null || _limitText == null)
            {
                return;
            }

            // With MaxPerDeck 3 and count 1, the counter shows, the card stays unlocked and reads
            // 1/3. At a count of 3 it locks.
            _counterOverlay.SetActive(cardAmount > 0);
            LockCard(cardAmount >= _maxPerDeck);
            SetCardCount(cardAmount, _maxPerDeck);
        }

        public void SetKeywordPopUpPlacement(Func<UIAdaptivePlacement> placementSource)
        {
            // Without a positioning component, the placement source isn't stored and a warning is
            // logged. SetKeywordPopUpSource ignores the same case silently.
            if (_keywordPopUpPositioning == null)
            {
                Debug.LogWarning($"CardUI '{name}' has no keyword pop-up positioning - run Tools/Claude/Legacy/Card Tags/Apply Content.", this);
                return;
            }

            _keywordPopUpPositioning.SetPlacementSource(placementSource);
        }

        public void SetKeywordPopUpSource(Transform source)
        {
            if (_keywordPopUpPositioning != null)
            {
                _keywordPopUpPositioning.SetSourceTransform(source);
            }
        }

        public virtual void SetupByDefinition(CardDefinition definition)
        {
            ApplyDefinition(definition);
            // Deck cards explain their keywords; tarot previews override this to false.
            _explainsKeywords = true;
            // Subscribes only once, however often it is called, so repeated setups add no
            // duplicate handlers.
            if (!_registeredToEvents)
            {
                CardEvents.OnCardDeckCounterChange += HandleCardDeckCountChange;
                _registeredToEvents = true;
            }
            // The current count is applied now rather than on the next change. With no recorded
            // count, the card shows a count of 0.
            if (CardEvents.TryGetCardDeckCount(_cardId, out int cardAmount))
            {
                HandleCardDeckCountChange(_cardId, cardAmount);
                return;
            }
            HandleCardDeckCountChange(_cardId, 0);
        }

        /// <summary>Display-only setup for a card instantiated from another card's definition (a tarot preview).</summary>
        public void SetupForDisplay(CardDefinition definition, bool explainsKeywords = true)
        {
            // Drops any subscription from an earlier SetupByDefinition, so a reused copy no longer
            // reacts to deck changes.
            if (_registeredToEvents)
            {
                CardEvents.OnCardDeckCounterChange -= HandleCardDeckCountChange;
                _registeredToEvents = false;
            }
            ApplyDefinition(definition);
            _explainsKeywords = explainsKeywords;
            // Only the counter and lock overlays are hidden, and the limit text keeps what it last
            // showed.
            if (_counterOverlay != null)
            {
                _counterOverlay.SetActive(false);
            }
            if (_lockOverlay != null)
            {
                _lockOverlay.SetActive(false);
            }
        }

        private void ApplyDefinition(CardDefinition definition)
        {
            // definition must not be null. Its id, tag and per-deck limit are kept for the deck
            // count handler.
            _definition = definition;
            _cardId = definition.CardId;
            _cardTag = definition.CardTag;
            _maxPerDeck = definition.MaxPerDeck;
            SetIllustrationTexture(definition.Illustration);
            // The Tarot body texture replaces the definition's body art only when one is assigned.
            SetBodyIllustrationTexture(
                definition.Tarot && _tarotBodyTexture != null ? _tarotBodyTexture : definition.CardBodyIllustration
            );
            WriteTexts();
            SetPointCost(definition.ActionPointCost);
            if (definition.UseHpAsCost)
            {
                SetCostAsHp();
            }
            else
            {
                SetCostAsActionPoints();
            }
            // Runs after the bubble choice, which always shows one bubble, so a hidden cost ends
            // with both hidden.
            if (definition.HidesCost)
            {
                _apCostBubble.gameObject.SetActive(false);
                _hpCostBubble.gameObject.SetActive(false);
            }
            if (_exhaustObject != null)
            {
                _exhaustObject.SetActive(definition.Exhaust);
            }
            CardUpgradeMark.Show(_upgradeMarkText, definition);
        }

        public void SetCostAsActionPoints()
        {
            _apCostBubble.gameObject.SetActive(true);
            _hpCostBubble.gameObject.SetActive(false);
            _hpAsCost = false;
        }

        public void SetCostAsHp()
        {
            _hpCostBubble.gameObject.SetActive(true);
            _apCostBubble.gameObject.SetActive(false);
            _hpAsCost = true;
        }

        public void SetIllustrationTexture(Texture2D illustrationTexture)
        {
            // Creates a new sprite over the whole texture on every call and destroys the one it made
            // before. A null texture throws.
            Destroy(_illustrationSprite);
            _illustrationImage.sprite = _illustrationSprite = Sprite.Create(illustrationTexture, new Rect(0, 0, illustrationTexture.width, illustrationTexture.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// Same pattern as SetIllustrationTexture, but with its own sprite field, so replacing the
        /// body never destroys the illustration sprite.
        /// </summary>
        public void SetBodyIllustrationTexture(Texture2D illustrationTexture)
        {
            Destroy(_bodySprite);
            _bodyImage.sprite = _bodySprite = Sprite.Create(illustrationTexture, new Rect(0, 0, illustrationTexture.width, illustrationTexture.height), new Vector2(0.5f, 0.5f));
        }

        public void SetPointCost(int pointCost)
        {
            _pointCost = pointCost;
            // A cost of 0 or below shows no number: 3 reads "3", while 0 leaves the text empty.
            if (_pointCost > 0)
            {
                _apCostText.SetText(pointCost.ToString());
            }
            else
            {
                _apCostText.SetText(string.Empty);
            }
        }

        public void LockCard(bool isLocked)
        {
            _lockOverlay.SetActive(isLocked);
        }

        public void SetTypeText(CardTypeEnum cardType)
        {
            _typeText.SetText(GlobalLabels.GetTranslatedLabel(cardType));
        }

        public void SetName(string name)
        {
            // name is a localization key resolved through the LocalizationManager.
            _nameText.SetText(GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(name));
        }

        public void SetDescription(CardDefinition definition)
        {
            _descriptionText.SetText(CardDescriptionComposer.ComposeWithBaseValue(definition));
        }

        public void SetCardCount(int currentCount, int maxPerDeck)
        {
            // Written as current/max, for example 2/3.
            _limitText.text = $"{currentCount.ToString()}/{maxPerDeck.ToString()}";
        }
    }
}
