using System.Collections.Generic;
using System.Linq;
using Enums;
using Stats;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cards
{
    /// <summary>
    /// The name and the value a card's description puts in place of its one variable.
    ///
    /// <para>
    /// A struct rather than two out parameters, because the two are one statement about
    /// one marker, and printing the one without the other is the inconsistency the struct
    /// exists to keep out.
    /// </para>
    /// </summary>
    public readonly struct CardDescriptionVariable
    {
        /// <summary>
        /// Name and value are set together in the constructor and cannot change afterwards.
        /// </summary>
        private readonly string _name;
        private readonly int _value;

        public string Name => _name;

        public int Value => _value;

        public CardDescriptionVariable(string name, int value)
        {
            _name = name;
            _value = value;
        }
    }

    /// <summary>
    /// Authored data for one card. Card reads it during setup and does not write to it.
    /// </summary>
    public abstract class CardDefinition : MonoBehaviour
    {
        [SerializeField] protected CardId _cardId;
        [SerializeField] protected CardTagEnum _cardTag;
        [SerializeField] protected GameObject _cardPrefab;
        [SerializeField] protected Texture2D  _illustration;
        [SerializeField] protected Texture2D  _cardBodyIllustration;
        [SerializeField] protected string _title;
        [SerializeField] protected string _description;
        [SerializeField] protected string _liveDescriptionSuffix;
        [SerializeField]
        [Upgrades.CardParameter("ap_cost", "ui_card_parameter_ap_cost", 0)]
        protected int _actionPointCost;
        [SerializeField] protected bool _useHpAsCost;
        [SerializeField]
        [FormerlySerializedAs("_maxPerDungeonLevel")]
        protected bool _exhaust;
        [SerializeField]
        [Upgrades.CardParameter("max_per_deck", "ui_card_parameter_max_per_deck", 1)]
        protected int _maxPerDeck = 2;
        [SerializeField]
        protected int _maxPerHand;
        [SerializeField]
        protected int _autoCompletionPriority;
        [SerializeField] protected int _autoCompletionSuggestedAmount = 1;
        [SerializeField] protected bool _consumeOnPlay = true;

        [Header("Progression")]
        [SerializeField] protected HeroId _heroId;
        [SerializeField] protected bool _availableImmediately;
        [SerializeField]
        protected Shelves.LibraryCost _targetedResearchCostOverride
            = new Shelves.LibraryCost();

        [Tooltip("Element 0 is level 1 (II on screen). Each level holds only what " +
                 "changes from the one below it.")]
        [SerializeField]
        protected List<Upgrades.CardUpgradeLevel> _upgradeLevels
            = new List<Upgrades.CardUpgradeLevel>();

        /// <summary>
        /// Min only limits the inspector. Values set from code are not checked.
        /// </summary>
        [SerializeField] [Min(1)] protected int _tier = 1;

        [Header("Tarot")]
        [SerializeField] protected bool _tarot;
        [SerializeField] protected bool _tarotSingleCopy = true;
        /// <summary>
        /// Zero means the tarot holds no charges: UsesTarotCharges is false, and Card stores zero.
        /// </summary>
        [SerializeField] [Min(0)] protected int _tarotMaxCharges;
        [SerializeField] protected bool _tarotShowsChargesMark = true;

        public abstract CardTypeEnum CardType { get; }

        /// <summary>
        /// What this card is: the key it is looked up by, and the thing roles
        /// and the cost rules read. Distinct from its illustration, and from its tag.
        /// </summary>
        public CardId CardId => _cardId;

        /// <summary>
        /// Which of the three decks the game owns this card under,
        /// independently of what the card <em>is</em>. Two cards of one
        /// <see cref="CardId"/> differ in nothing but this.
        /// </summary>
        public CardTagEnum CardTag => _cardTag;

        /// <summary>
        /// The card the board puts on screen for this definition.
        /// </summary>
        public GameObject CardPrefab => _cardPrefab;
        public Texture2D Illustration => _illustration;
        public Texture2D CardBodyIllustration => _cardBodyIllustration;
        public string Title => _title;
        public string Description => _description;
        public string LiveDescriptionSuffix => _liveDescriptionSuffix;
        public int ActionPointCost => _actionPointCost;
        public bool UseHpAsCost => _useHpAsCost;
        public bool Exhaust => _exhaust;
        public int MaxPerHand => _maxPerHand;
        public int MaxPerDeck => _maxPerDeck;
        public int AutoCompletionPriority => _autoCompletionPriority;
        public int AutoCompletionSuggestedAmount => _autoCompletionSuggestedAmount;
        public bool ConsumeOnPlay => _consumeOnPlay;
        public HeroId HeroId => _heroId;
        public bool AvailableImmediately => _availableImmediately;

        /// <summary>
        /// How many levels above II this card has. Zero for a card without upgrades.
        /// </summary>
        public int MaxUpgradeLevel => _upgradeLevels == null ? 0 : _upgradeLevels.Count;

        /// <summary>
        /// What the Targeted Research well charges for this card, in place of what the
        /// Library charges.
        /// </summary>
        public Shelves.LibraryCost TargetedResearchCostOverride =>
            _targetedResearchCostOverride;

        public IReadOnlyList<Upgrades.CardUpgradeLevel> UpgradeLevels => _upgradeLevels;

        /// <summary>
        /// The level this card was resolved at when a hero's roster was resolved.
        /// Zero until then.
        /// </summary>
        public int ResolvedLevel { get; internal set; }

        /// <returns>The requested level, or null for a level the card does not have.</returns>
        public Upgrades.CardUpgradeLevel GetUpgradeLevel(int level)
        {
            // Level 1 is element 0. Level 0 and below, and levels past the list, return null.
            int index = level - 1;
            if (_upgradeLevels == null || index < 0 || index >= _upgradeLevels.Count)
            {
                return null;
            }

            return _upgradeLevels[index];
        }

        public int Tier => _tier;
        public bool Tarot => _tarot;
        public bool TarotSingleCopy => _tarotSingleCopy;
        public int TarotMaxCharges => _tarotMaxCharges;
        public bool UsesTarotCharges => _tarot && _tarotMaxCharges > 0;
        public bool TarotShowsChargesMark => UsesTarotCharges && _tarotShowsChargesMark;

        /// <summary>
        /// Whether this card shows no cost: a tarot or a passive.
        /// </summary>
        public bool HidesCost => _tarot || CardType == CardTypeEnum.PASSIVE;

        /// <summary>
        /// Unity calls this in the editor. It only warns, and changes no authored value.
        /// </summary>
        protected virtual void OnValidate()
        {
            if (_exhaust && _cardId == CardId.NONE)
            {
                Debug.LogWarning(name + ": Exhaust has no effect on a card without an id.", this);
            }

            if (_tarot && _cardId == CardId.NONE)
            {
                Debug.LogWarning(name + ": a tarot needs a card id, or nothing can create it.", this);
            }

            if (_tarot && (_actionPointCost != 0 || _useHpAsCost))
            {
                Debug.LogWarning(name + ": a tarot costs nothing; its authored cost is ignored.", this);
            }

            if (_tarot && _availableImmediately)
            {
                Debug.LogWarning(name + ": a tarot is never owned through the Library; " +
                                 "Available Immediately is ignored.", this);
            }

            // Cards without an id and the EXAMPLE card are not expected to name a hero.
            if (_cardId == CardId.NONE || _cardId == CardId.EXAMPLE)
            {
                return;
            }

            // Catches a stored hero value that no HeroId member has, such as after an enum member
            // is removed.
            if (!System.Enum.IsDefined(typeof(HeroId), _heroId))
            {
                Debug.LogWarning($"{name}: card {_cardId} names no hero, so it is on no roster.", this);
            }
        }

        /// <summary>
        /// Supplies the value the description's one variable takes, for a card whose
        /// description varies. A card with no such parameter does not override this and
        /// keeps the description it has.
        /// </summary>
        /// <param name="useLiveValue">
        /// Whether the live figure is asked for rather than the recorded one.
        /// </param>
        /// <returns>
        /// Whether there was a variable to give.
        /// </returns>
        public virtual bool TryGetDescriptionVariable(
            bool useLiveValue,
            out CardDescriptionVariable descriptionVariable)
        {
            // Returning false here also keeps Card from listening for description refresh events,
            // so a card must override this for its description to update live.
            descriptionVariable = default;
            return false;
        }
    }
}
