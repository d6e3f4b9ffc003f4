using System.Collections.Generic;
using System.Text;
using Cards;
using Combat;
using DecksOfCards;
using Enums;
using Events;
using GameEntities;
using Stats;
using TMPro;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The hero on a run: health, action points, resources, run deck and hand size. Set up from
    /// the selected hero when a run starts. Its texts show HP, AP and resources.
    /// </summary>
    public class PlayerInstance : MonoBehaviour, ICombatUnit
    {
        [SerializeField] private UnitStats _unitStats = new UnitStats();
        [SerializeField] private Inventory.InventoryController _inventoryController;
        [SerializeField] private Inventory.GearInventoryController _gearInventoryController;
        [SerializeField] private TMP_Text _hpText;
        [SerializeField] private TMP_Text _actionPointsText;
        [SerializeField] private TMP_Text _resourcesText;

        private readonly Dictionary<ResourceTypeEnum, int> _resources = new Dictionary<ResourceTypeEnum, int>();
        private int _actionPoints;
        private int _maxActionPoints;
        private int _cardHandSize;
        private HeroId _heroId;
        private CardIdSet _cardSet;

        public UnitStats UnitStats => _unitStats;
        public GameObject GameObject => gameObject;
        public int UnitHP => (int)_unitStats.GetValue(StatID.HP_CURRENT);
        public int UnitAttack => GetResource(ResourceTypeEnum.WEAPONS);
        public int UnitArmor => (int)_unitStats.GetValue(StatID.ARMOR_CURRENT);
        public HeroId HeroId => _heroId;
        public int CardHandSize => _cardHandSize;
        /// <summary>
        /// The hand starts full.
        /// </summary>
        public int StartingCardCount => _cardHandSize;
        public Inventory.InventoryController InventoryController => _inventoryController;
        public Inventory.GearInventoryController GearInventoryController => _gearInventoryController;

        /// <summary>
        /// The run deck. The same object for the whole run, so its holders see a restored list.
        /// </summary>
        public CardIdSet CardSet
        {
            get
            {
                if (_cardSet == null)
                {
                    _cardSet = ScriptableObject.CreateInstance<CardIdSet>();
                    _cardSet.name = "RunDeck";
                }
                return _cardSet;
            }
        }

        /// <summary>
        /// Sets the player up from the hero's stats with full health and action points, empty
        /// resources, and the given run deck.
        /// </summary>
        public void SetupForRun(HeroId heroId, List<CardId> deck)
        {
            _heroId = heroId;
            Heroes.HeroDefinition hero = Heroes.HeroManager.GetHeroDefinition(heroId);
            int hp = hero.HeroStatsDefinition.GetStatValue(StatID.HP_BASE);
            _maxActionPoints = hero.HeroStatsDefinition.GetStatValue(StatID.ACTION_POINT_MAX);
            _cardHandSize = hero.HeroCardHandSize;

            _unitStats.SetStat(StatID.HP_BASE, hp);
            _unitStats.SetStat(StatID.HP_MAX, hp);
            _unitStats.SetStat(StatID.HP_CURRENT, hp);
            _unitStats.SetStat(StatID.ARMOR_MAX, 0);
            _unitStats.SetStat(StatID.ARMOR_CURRENT, 0);
            _resources.Clear();
            CardSet.SetCardIdList(deck);
            Debug.Log($"PLAYER : {heroId} starts with {hp} HP, {_maxActionPoints} AP, hand of {_cardHandSize}, deck of {deck.Count} cards");
            RefillActionPoints();
        }

        public bool IsPlayer()
        {
            return true;
        }

        /// <summary>
        /// Clamped to 0..HP_MAX.
        /// </summary>
        public void SetUnitHP(int newHpValue)
        {
            newHpValue = Mathf.Clamp(newHpValue, 0, (int)_unitStats.GetValue(StatID.HP_MAX));
            _unitStats.SetStat(StatID.HP_CURRENT, newHpValue);
            RefreshTexts();
        }

        public void SetUnitArmor(int newArmorValue)
        {
            newArmorValue = Mathf.Min(newArmorValue, (int)_unitStats.GetValue(StatID.ARMOR_MAX));
            _unitStats.SetStat(StatID.ARMOR_CURRENT, newArmorValue);
        }

        /// <summary>
        /// A combat cost is paid in action points.
        /// </summary>
        public void SubtractCombatCost(int costValue)
        {
            SpendActionPoints(costValue);
        }

        public int GetActionPoints()
        {
            return _actionPoints;
        }

        public bool HasMaxActionPoints()
        {
            return _actionPoints >= _maxActionPoints;
        }

        /// <summary>
        /// Adds up to the maximum.
        /// </summary>
        public void AddActionPoints(int amount)
        {
            SetActionPoints(Mathf.Min(_actionPoints + amount, Mathf.Max(_maxActionPoints, _actionPoints)));
        }

        public void SpendActionPoints(int amount)
        {
            SetActionPoints(Mathf.Max(0, _actionPoints - amount));
        }

        public void RefillActionPoints()
        {
            SetActionPoints(_maxActionPoints);
        }

        /// <summary>
        /// Sets the action points as they are, for a restored run.
        /// </summary>
        public void SetActionPoints(int actionPoints)
        {
            _actionPoints = actionPoints;
            RefreshTexts();
            GameEventDispatcher.InvokeOnActionPointsChange(new ActionPointChangeEvent());
        }

        public int GetResource(ResourceTypeEnum type)
        {
            if (type == ResourceTypeEnum.ACTION_POINTS)
            {
                return _actionPoints;
            }
            return _resources.TryGetValue(type, out int amount) ? amount : 0;
        }

        public void AddResource(ResourceTypeEnum type, int amount)
        {
            if (type == ResourceTypeEnum.ACTION_POINTS)
            {
                AddActionPoints(amount);
                return;
            }
            SetResources(type, GetResource(type) + amount);
        }

        public void SetResources(ResourceTypeEnum type, int value)
        {
            if (type == ResourceTypeEnum.ACTION_POINTS)
            {
                SetActionPoints(value);
                return;
            }
            _resources[type] = value;
            RefreshTexts();
        }

        public bool HasResource(ResourceTypeEnum type, int amount)
        {
            return GetResource(type) >= amount;
        }

        /// <summary>
        /// Spends the amount when the player has it; otherwise nothing is spent.
        /// </summary>
        public bool SpendResource(ResourceTypeEnum type, int amount)
        {
            if (!HasResource(type, amount))
            {
                return false;
            }

            if (type == ResourceTypeEnum.ACTION_POINTS)
            {
                SpendActionPoints(amount);
            }
            else
            {
                SetResources(type, GetResource(type) - amount);
            }
            return true;
        }

        /// <summary>
        /// The resources held, for the run snapshot.
        /// </summary>
        public Dictionary<ResourceTypeEnum, int> GetResources()
        {
            return new Dictionary<ResourceTypeEnum, int>(_resources);
        }

        /// <summary>
        /// Takes the item of a picked encounter: a resource goes to the resources, an inventory or
        /// loot item into the run bag.
        /// </summary>
        public bool PickItem(GameObject itemObject)
        {
            GameEntityItem item = itemObject.GetComponent<GameEntityItem>();
            if (item.IsResource())
            {
                AddResource(item.ResourceTypeEnum, item.Amount);
                Debug.Log($"PLAYER : Picked {item.Amount} {item.ResourceTypeEnum}");
                return true;
            }

            Inventory.ItemDefinition definition = Managers.GlobalManager.GuildLogic.FindItemDefinition(item.ID);
            if (definition == null)
            {
                Debug.LogWarning($"PLAYER : No item definition for {item.ID}");
                return false;
            }

            int overflow = _inventoryController.AddItem(definition, item.Amount);
            Debug.Log($"PLAYER : Picked {item.Amount - overflow} {definition.name}");
            return overflow < item.Amount;
        }

        /// <summary>
        /// The card of this id at the level the guild has it.
        /// </summary>
        public CardDefinition ResolveCard(CardId cardId)
        {
            return Cards.Progression.CardCollection.GetResolved(cardId);
        }

        private void RefreshTexts()
        {
            _hpText.text = $"HP {UnitHP}/{(int)_unitStats.GetValue(StatID.HP_MAX)}";
            _actionPointsText.text = $"AP {_actionPoints}/{_maxActionPoints}";
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<ResourceTypeEnum, int> pair in _resources)
            {
                if (pair.Value != 0)
                {
                    builder.Append(builder.Length > 0 ? ", " : string.Empty).Append(pair.Key).Append(' ').Append(pair.Value);
                }
            }
            _resourcesText.text = builder.Length > 0 ? builder.ToString() : "-";
        }
    }
}
