using System;
using Cards.CopyState;
using Combat;
using DamageNumbersPro;
using DG.Tweening;
using DecksOfCards;
using Enums;
using Events;
using HighlightPlus;
using Interaction;
using Interaction.Actions;
using Managers;
using TMPro;
using Tools;
using UnityEngine;
using UnityEngine.Serialization;
using Visual;
using Random = UnityEngine.Random;

namespace Cards
{
    /// <summary>
    /// Base view of one card. A card is set up by SetupByDefinition, and until then most handlers
    /// return early because the definition is null. Subclasses decide CanBePlayed and may override
    /// LooksPlayable and ReceivesEngagementDiscounts.
    /// </summary>
    public abstract class Card : MonoBehaviour
    {
        [SerializeField] protected ActionPickupCard _actionPickupCard;

        [SerializeField] protected GenericHighlight _genericHighlight;

        [SerializeField] protected GenericHighlightColor _genericHighlightColor;

        [SerializeField] protected HighlightEffect _playableHighlight;

        [SerializeField] protected GameObject _IllustrationObject;
        [SerializeField] protected Material  _illustrationMaterial;
        [SerializeField] protected Renderer  _illustrationRender;

        [SerializeField] protected TMP_Text _typeText;
        [SerializeField] protected TMP_Text _nameText;

        [SerializeField] protected TMP_Text _descriptionText;

        [SerializeField] protected TMP_Text    _apCostText;
        [SerializeField] protected GameObject  _apCostBubble;
        [SerializeField] protected GameObject  _hpCostBubble;
        [SerializeField] protected GameObject  _exhaustObject;
        [SerializeField] protected TMP_Text    _upgradeMarkText;
        [SerializeField] protected GameObject  _tarotObject;
        [SerializeField] protected TMP_Text    _tarotChargesText;
        [SerializeField] protected Renderer    _bodyRenderer;
        [SerializeField] protected Material    _tarotBodyMaterial;
        /// <summary>
        /// The body material the prefab was authored with. It is captured once so that a card
        /// reused for a non-tarot after a tarot gets it back.
        /// </summary>
        private                    Material    _authoredBodyMaterial;
        protected                  bool        _isVisualEnabled = true;
        /// <summary>
        /// Starts true, so a card that is playable from the start never calls VisualEnableUsage.
        /// Only a change of state toggles the visuals.
        /// </summary>
        private                    bool        _lastUsableState = true;
        protected                  CardDefinition _definition;
        protected                  CardId     _cardId;
        protected                  CardTagEnum _cardTag;
        /// <summary>
        /// Captured lazily in UpdateApCostColor. It counts as unset while it equals the default
        /// colour.
        /// </summary>
        protected                  UnityEngine.Color _originalApCostColor;
        protected                  int        _pointCost;

        private   readonly CardCopyCounters _copyCounters = new CardCopyCounters();
        protected          bool             _hpAsCost;
        protected          bool             _consumeOnPlay;
        protected          int              _tarotCharges;
        private            ICardHandCost    _handCost;
        /// <summary>
        /// A one-slot request. A second RequestReturnToHand before it is taken replaces the first.
        /// </summary>
        private            CardCopyCounters _pendingReturn;
        /// <summary>
        /// Guards against adding the description handlers twice, since both OnEnable and
        /// SetupByDefinition try to register.
        /// </summary>
        private            bool             _registeredToDescriptionRefresh;
        /// <summary>
        /// The locale the texts were last written in. The language event is not heard while
        /// disabled, so OnEnable compares against this to catch a change made in the meantime.
        /// </summary>
        private            UnityEngine.Localization.Locale _textLocale;

        public abstract bool CanBePlayed();

        public CardDefinition Definition => _definition;

        /// <summary>
        /// What the card is, as roles and cost rules read it.
        /// </summary>
        public CardId CardId => _cardId;

        /// <summary>
        /// Which of the three decks this card is accountable to, which is the only thing
        /// that varies between two cards of one id.
        /// </summary>
        public CardTagEnum CardTag => _cardTag;
        public int PointCost => _pointCost;

        /// <summary>
        /// What this casting will actually cost: the printed cost less what the
        /// engagement subtracts from it. Never below zero. Every cost check
        /// reads this rather than <see cref="PointCost"/>, so that a cost is
        /// one number everywhere.
        /// </summary>
        public int EffectivePointCost => Mathf.Max(0, _pointCost - GetCostDiscount());

        /// <summary>
        /// Whether the engagement's cost discount applies to this card. Only
        /// action pointed attacks answer to it, so only they override this.
        /// </summary>
        public virtual bool ReceivesEngagementDiscounts => false;

        /// <summary>
        /// Whether the card's cost is paid when it is played rather than when its
        /// interaction completes. The definition's answer.
        /// </summary>
        public bool ConsumeOnPlay => _consumeOnPlay;

        /// <summary>
        /// Whether this is a tarot: one of a small fixed set, never part of a hero's
        /// deck, free to play. A narrower question than <c>CardType == Tarot</c>,
        /// which exists whether or not any definition says yes.
        /// </summary>
        public bool IsTarot => _definition != null && _definition.Tarot;

        /// <summary>
        /// The charges this tarot currently holds. The card supplies the ceiling,
        /// because the ceiling is printed on the card.
        /// </summary>
        public int TarotCharges => _tarotCharges;

        public CardCopyCounters CopyCounters => _copyCounters;

        /// <summary>
        /// Order matters here. The cost kind is set after SetPointCost, so the display is refreshed
        /// again once _hpAsCost is right. ApplyTarot then zeroes the cost of a card that hides it.
        /// The hand cost is read last, so it cannot undo that zero.
        /// </summary>
        public virtual void SetupByDefinition(CardDefinition definition)
        {
            _definition = definition;
            _cardId = definition.CardId;
            _cardTag = definition.CardTag;
            _consumeOnPlay = definition.ConsumeOnPlay;

            SetIllustration(definition.Illustration);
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

            // SetPointCost above coloured the cost with the previous _hpAsCost. This refresh
            // colours it against the right resource.
            RefreshCostDisplay();

            if (_exhaustObject != null)
            {
                _exhaustObject.SetActive(definition.Exhaust);
            }

            Upgrades.CardUpgradeMark.Show(_upgradeMarkText, definition);

            ApplyTarot(definition);

            // A card that hides its cost gets no hand cost. Without this, RefreshHandCost could
            // give a tarot or passive a non-zero cost again.
            _handCost = definition.HidesCost
                ? null
                : definition.GetComponent<ICardHandCost>();

            // Removing before adding keeps exactly one subscription when the same card is set up
            // more than once.
            _copyCounters.Changed -= OnCopyCountersChanged;
            _copyCounters.Changed += OnCopyCountersChanged;
            RefreshHandCost();
            RegisterToDescriptionRefresh();
        }

        private void ApplyTarot(CardDefinition definition)
        {
            // With a cost of zero and no discount, RefreshCostDisplay leaves the cost text empty.
            if (definition.HidesCost)
            {
                _pointCost = 0;
                _hpAsCost = false;
                _apCostBubble.gameObject.SetActive(false);
                _hpCostBubble.gameObject.SetActive(false);
                RefreshCostDisplay();
            }

            RefreshTarotMark();
            ApplyTarotBody(definition);
        }

        /// <summary>
        /// A tarot's body is a property the definition asks for, not something the prefab
        /// can be trusted to remember. The authored body material is kept the first time
        /// through, and a tarot with a tarot body material set wears that one instead.
        /// </summary>
        private void ApplyTarotBody(CardDefinition definition)
        {
            if (_bodyRenderer == null)
            {
                return;
            }

            // Taken only while unset, so a later call cannot record the tarot material as the
            // authored one.
            if (_authoredBodyMaterial == null)
            {
                _authoredBodyMaterial = _bodyRenderer.sharedMaterial;
            }

            Material desired = definition.Tarot && _tarotBodyMaterial != null
                ? _tarotBodyMaterial
                : _authoredBodyMaterial;

            if (_bodyRenderer.sharedMaterial != desired)
            {
                _bodyRenderer.sharedMaterial = desired;
            }
        }

        /// <summary>
        /// Stores the charges clamped to the definition's ceiling and returns what did not fit.
        /// With a ceiling of 3, asking for 5 stores 3 and returns 2. Asking for -1 stores 0 and
        /// returns 0. With a ceiling of 0 nothing is stored and all of it is returned. A non-tarot
        /// stores nothing and returns 0.
        /// </summary>
        public int SetTarotCharges(int charges)
        {
            if (!IsTarot)
            {
                Debug.LogWarning("Card : " + name + " is no tarot; charges ignored.");
                return 0;
            }

            int ceiling = _definition.TarotMaxCharges;
            int stored = ceiling > 0 ? UnityEngine.Mathf.Clamp(charges, 0, ceiling) : 0;
            _tarotCharges = stored;
            RefreshTarotMark();
            SetDescription(_definition);
            return UnityEngine.Mathf.Max(0, charges - stored);
        }

        private void RefreshTarotMark()
        {
            // TarotShowsChargesMark already requires a tarot with a ceiling above zero. A tarot
            // without charges therefore shows no mark.
            bool show = _definition != null && _definition.Tarot && _definition.TarotShowsChargesMark;

            if (_tarotObject != null)
            {
                _tarotObject.SetActive(show);
            }

            if (_tarotChargesText == null)
            {
                return;
            }

            _tarotChargesText.gameObject.SetActive(show);
            if (show)
            {
                _tarotChargesText.SetText(Tarots.TarotOperations.FormatCharges(
                    _tarotCharges, _definition.TarotMaxCharges));
            }
        }

        private void OnCopyCountersChanged()
        {
            // The copy-counter subscription is never removed, so this can run on a destroyed card.
            // Unity's == reports a destroyed object as null.
            if (this == null || _definition == null)
            {
                return;
            }

            SetDescription(_definition);
        }


        public void RequestReturnToHand(CardCopyCounters counters)
        {
            _pendingReturn = counters;
        }

        /// <summary>
        /// Hands the request over once and clears it. A second call returns false until the next
        /// RequestReturnToHand.
        /// </summary>
        public bool TryTakePendingReturn(out CardCopyCounters counters)
        {
            counters = _pendingReturn;
            _pendingReturn = null;
            return counters != null;
        }

        private void OnHandChangedForCost(PlayerHandChangedEvent eventData)
        {
            if (this == null)
            {
                return;
            }

            RefreshHandCost();
        }

        private void RefreshHandCost()
        {
            if (_handCost == null || _definition == null)
            {
                return;
            }

            PlayerDeckManager deckManager = GlobalManager.PlayerDeckManager;
            // Only a card in the hand recomputes. A card outside the hand keeps the last cost it
            // was given.
            if (deckManager == null || !deckManager.IsInHand(gameObject))
            {
                return;
            }

            int handCount = deckManager.GetHandCardCount();
            // The other cards in hand, not counting this one. Five cards in hand means CostFor(4).
            int remaining = handCount - 1;
            int cost = _handCost.CostFor(remaining);

            if (cost == _pointCost)
            {
                return;
            }

            SetPointCost(cost);
        }


        public void HighlightAsPlayable(bool enable)
        {
            if (_playableHighlight == null) return;
            _playableHighlight.highlighted = enable;
        }

        private void OnEnable()
        {
            GameEventDispatcher.OnActionPointsChange += OnPlayerActionPointChange;
            GameEventDispatcher.OnLanguageChanged += OnLanguageChanged;
            GameEventDispatcher.OnEngagementCostDiscountChanged += OnEngagementCostDiscountChanged;
            GameEventDispatcher.OnPlayerHandChanged += OnHandChangedForCost;
            RegisterToDescriptionRefresh();

            // The texts are rewritten only when the locale differs from the one they were written
            // in.
            if (_definition != null && _textLocale !=
                UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale)
            {
                WriteTexts();
            }

            // Discount and action point events were not heard while disabled, so the cost is
            // brought up to date here.
            if (_definition != null)
            {
                RefreshCostDisplay();
            }
        }

        private void OnDisable()
        {
            GameEventDispatcher.OnActionPointsChange -= OnPlayerActionPointChange;
            GameEventDispatcher.OnLanguageChanged -= OnLanguageChanged;
            GameEventDispatcher.OnEngagementCostDiscountChanged -= OnEngagementCostDiscountChanged;
            GameEventDispatcher.OnPlayerHandChanged -= OnHandChangedForCost;
            UnregisterFromDescriptionRefresh();
        }

        private void OnEngagementCostDiscountChanged(EngagementCostDiscountChangedEvent eventData)
        {
            if (this == null || _definition == null)
            {
                return;
            }

            RefreshCostDisplay();
        }

        private void OnLanguageChanged(LanguageChangedEvent eventData)
        {
            if (_definition != null)
            {
                WriteTexts();
            }
        }

        /// <summary>
        /// Writes what the card reads: type, name and description, and remembers the
        /// locale they were written in.
        /// </summary>
        private void WriteTexts()
        {
            SetTypeText(_definition.CardType);
            SetName(_definition.Title);
            SetDescription(_definition);
            _textLocale = UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale;
        }
        private void OnDestroy()
        {
            UnregisterFromDescriptionRefresh();
            // Repeats the OnDisable removal. Removing a handler that is not attached is a no-op in
            // C#.
            GameEventDispatcher.OnPlayerHandChanged -= OnHandChangedForCost;
        }

        private void RegisterToDescriptionRefresh()
        {
            // Only active cards register. An inactive card registers from OnEnable later.
            if (_registeredToDescriptionRefresh || !isActiveAndEnabled)
            {
                return;
            }

            // Only a card whose definition has a description variable listens for these refresh
            // events.
            if (_definition == null ||
                !_definition.TryGetDescriptionVariable(useLiveValue: false, out _))
            {
                return;
            }

            GameEventDispatcher.OnEncounterEnd += OnDescriptionRefreshEncounterEnd;
            GameEventDispatcher.OnDungeonExplorationEnd += OnDescriptionRefreshExplorationEnd;
            GameEventDispatcher.OnEngagementCardLogChanged +=
                OnDescriptionRefreshEngagementCardLogChanged;
            GameEventDispatcher.OnPlayerHandChanged += OnDescriptionRefreshHandChanged;
            _registeredToDescriptionRefresh = true;
        }

        private void UnregisterFromDescriptionRefresh()
        {
            if (!_registeredToDescriptionRefresh)
            {
                return;
            }

            GameEventDispatcher.OnEncounterEnd -= OnDescriptionRefreshEncounterEnd;
            GameEventDispatcher.OnDungeonExplorationEnd -= OnDescriptionRefreshExplorationEnd;
            GameEventDispatcher.OnEngagementCardLogChanged -=
                OnDescriptionRefreshEngagementCardLogChanged;
            GameEventDispatcher.OnPlayerHandChanged -= OnDescriptionRefreshHandChanged;
            _registeredToDescriptionRefresh = false;
        }

        private void OnDescriptionRefreshEncounterEnd(EncounterEndEvent eventData)
        {
            RefreshDescription();
        }

        private void OnDescriptionRefreshExplorationEnd(DungeonExplorationEndEvent eventData)
        {
            RefreshDescription();
        }

        private void OnDescriptionRefreshEngagementCardLogChanged(
            EngagementCardLogChangedEvent eventData)
        {
            RefreshDescription();
        }

        private void OnDescriptionRefreshHandChanged(PlayerHandChangedEvent eventData)
        {
            RefreshDescription();
        }

        private void RefreshDescription()
        {
            if (this == null || _definition == null)
            {
                return;
            }

            SetDescription(_definition);
        }
        private void Start()
        {
            UpdateApCostColor();
        }
        /// <summary>
        /// Polls every physics step. This catches changes that no event here reports, such as the
        /// player's health for a card paid in health.
        /// </summary>
        private void FixedUpdate()
        {
            UpdateApCostColor();
        }

        protected void OnPlayerActionPointChange(ActionPointChangeEvent eventData)
        {
            UpdateApCostColor();
        }

        /// <summary>
        /// Whether the player can pay what this card costs, after the engagement's
        /// discount has been set against it.
        /// </summary>
        public bool PlayerHasResourceToCast()
        {
            // An effective cost of zero is always affordable. Health costs compare against one
            // less than current health.
            return EffectivePointCost <= GetPlayerResourceForCasting();
        }

        private int GetCostDiscount()
        {
            // No combat controller means no discount, so the printed cost applies.
            if (GlobalManager.CombatController == null)
            {
                return 0;
            }

            return GlobalManager.CombatController.GetCostDiscount(this);
        }
        /// <summary>
        /// This overload charges the printed cost. A discounted play should use the overload that
        /// takes the cost actually paid.
        /// </summary>
        public void ConsumeCardOnPlay()
        {
            if (_consumeOnPlay)
            {
                ConsumeCard(_pointCost);
            }
        }

        /// <summary>
        /// Consumes the card at the cost the play actually paid.
        /// A play may charge less than the printed cost; the card must not be
        /// charged the price it did not pay.
        /// </summary>
        public void ConsumeCardOnPlay(int castCost)
        {
            if (_consumeOnPlay)
            {
                ConsumeCard(castCost);
            }
        }

        /// <summary>
        /// Consumes a card once its interaction has completed, if it was not already
        /// consumed when it was played.
        /// </summary>
        public void ConsumeCardOnInteractionComplete()
        {
            ConsumeCardOnInteractionComplete(_pointCost);
        }

        /// <summary>
        /// Consumes the card at the cost its play actually paid, once its interaction has completed.
        /// </summary>
        public void ConsumeCardOnInteractionComplete(int castCost)
        {
            // The same flag decides both consume paths, so exactly one of them consumes the card.
            if (!_consumeOnPlay)
            {
                ConsumeCard(castCost);
            }
        }
        protected void ConsumeCard(int castCost)
        {
            // The cost is paid before PlayedCardEvent is raised, so listeners see the resources
            // already spent.
            SpendCastCost(castCost);
            GameEventDispatcher.InvokeOnPlayedCard(new PlayedCardEvent(this.gameObject));
        }

        /// <summary>
        /// Pays for a cast at the card's own cost, through the same accounting as a
        /// card's play.
        /// </summary>
        public bool SpendCastCost()
        {
            return SpendCastCost(_pointCost);
        }

        /// <summary>
        /// Pays for a cast at the cost it is actually played at: health for a card that
        /// costs health, action points otherwise.
        /// </summary>
        public bool SpendCastCost(int castCost)
        {
            // Health is paid as SOUL damage from the CARDS source through CombatLogic, rather than
            // by lowering HP directly.
            if (_hpAsCost)
            {
                CombatLogic.InflictsDamage(
                    new Damage(DamageTypeEnum.SOUL, castCost, DamageEventSourceEnum.CARDS, null),
                   GlobalManager.GameContext.PlayerInstance);
            }
            else
            {
                GlobalManager.GameContext.PlayerInstance.SpendActionPoints(castCost);
            }

            // No check is made here against what the player holds. PlayerHasResourceToCast is that
            // check.
            return true;
        }




        protected int GetPlayerResourceForCasting()
        {
            if (_hpAsCost)
            {
                // One health point is held back so a card can never be paid with the last one. At
                // 5 HP a cost of 5 is unaffordable and a cost of 4 is affordable.
                return GlobalManager.GameContext.PlayerInstance.UnitHP - 1;
            }

            return GlobalManager.GameContext.PlayerInstance.GetActionPoints();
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
        protected void UpdateApCostColor()
        {
            if (_originalApCostColor == default)
            {
                _originalApCostColor = _apCostText.color;
            }

            // An unaffordable cost shows the shortage colour even when it is also discounted.
            if (!PlayerHasResourceToCast())
            {
                _apCostText.color = ColorsBoard.NotEnoughApTextCostColor;
            }
            else if (IsDiscounted())
            {
                _apCostText.color = ColorsBoard.DiscountedApTextCostColor;
            }
            else
            {
                _apCostText.color = _originalApCostColor;
            }

            bool usable = LooksPlayable();
            if (usable == _lastUsableState)
            {
                return;
            }

            _lastUsableState = usable;
            if (usable)
            {
                VisualEnableUsage();
            }
            else
            {
                VisualDisableUsage();
            }
        }

        /// <summary>
        /// Whether the card currently reads as something the player could play now. The
        /// default is the pickup's own test.
        /// </summary>
        protected virtual bool LooksPlayable()
        {
            return _actionPickupCard.IsPlayableLogic(
                GlobalManager.GameContext,
                GlobalManager.GameContext.VisualCompliantGamePhaseEnum);
        }
        protected void VisualEnableUsage()
        {
            // Looks the highlight up first, since the serialized reference may be unset.
            this.UpdateHighlightComponents();
            _isVisualEnabled = true;
            _genericHighlightColor.Deactivate();
        }
        protected void VisualDisableUsage()
        {
            this.UpdateHighlightComponents();
            _isVisualEnabled = false;
            _genericHighlightColor.Activate();
        }


        /// <summary>
        /// Ensures the <c>GenericHighlightColor</c> component is available, looking it up
        /// on this object when no reference is set.
        /// </summary>
        private void UpdateHighlightComponents()
        {
            if (_genericHighlightColor == null)
            {
                TryGetComponent(out _genericHighlightColor);
            }
        }
        public void SetIllustration(Texture2D illustrationTexture)
        {
            // A property block sets the texture per renderer without creating a copy of the shared
            // material.
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            _illustrationRender.GetPropertyBlock(block);
            // The property name must match the texture property of the shader on the illustration
            // material.
            block.SetTexture("_BaseMap", illustrationTexture);
            _illustrationRender.SetPropertyBlock(block);
        }

        public void SetPointCost(int pointCost)
        {
            // This is the printed cost. Discounts are applied only when EffectivePointCost is
            // read.
            _pointCost = pointCost;
            RefreshCostDisplay();
        }

        private bool IsDiscounted()
        {
            return EffectivePointCost < _pointCost;
        }

        /// <summary>
        /// Shows the cost the play would actually pay, rather than the printed
        /// one. The printed cost reappears the moment the discount is gone.
        /// </summary>
        private void RefreshCostDisplay()
        {
            int effective = EffectivePointCost;

            // A printed 0 with no discount shows blank. A discount down to zero shows "0", as with
            // a cost of 2 and a discount of 3. A cost of 3 discounted by 1 shows "2" in the
            // discount colour.
            if (effective > 0 || IsDiscounted())
            {
                _apCostText.SetText(effective.ToString());
            }
            else
            {
                _apCostText.SetText(string.Empty);
            }

            UpdateApCostColor();
        }

        public void SetTypeText(CardTypeEnum cardType)
        {
            _typeText.SetText(Stats.GlobalLabels.GetTranslatedLabel(cardType));
        }

        public void SetName(string name)
        {
            _nameText.SetText(GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(name, 0));
        }

        public void SetDescription(CardDefinition definition)
        {
            // Charges are passed only for a tarot. Any other card passes null.
            _descriptionText.SetText(CardDescriptionComposer.Compose(
                definition,
                IsTarot ? _tarotCharges : (int?)null,
                _copyCounters));
        }


        public GameObject IllustrationObject => _IllustrationObject;
    }
}
