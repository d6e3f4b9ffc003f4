using System;
using System.Collections.Generic;
using Enums;
using Inventory;
using Managers;
using Player;
using UnityEngine;

namespace Guild
{
    /// <summary>
    /// The guild's vault: a quantity per item, kept in the account (gold is the ITEM_GOLD_COIN
    /// quantity), and the item definitions loaded from Resources/Items. A change of the vault
    /// is saved at the end of the frame.
    /// </summary>
    public class GuildLogic : MonoBehaviour
    {
        private const string ItemResourcesFolder = "Items";

        [SerializeField] private GuildMissionBackpackInventoryController _missionBackpack;
        [Tooltip("Slot grids showing the vault's content.")]
        [SerializeField] private List<InventoryControllerLogic> _vaultViews = new List<InventoryControllerLogic>();

        private readonly Dictionary<ItemId, ItemDefinition> _itemDefinitions = new Dictionary<ItemId, ItemDefinition>();
        private bool _dirty;

        public GuildMissionBackpackInventoryController MissionBackpack => _missionBackpack;

        private static AccountData Account => GlobalManager.GameContext.AccountData;

        private void Awake()
        {
            foreach (ItemDefinition definition in Resources.LoadAll<ItemDefinition>(ItemResourcesFolder))
            {
                _itemDefinitions.TryAdd(definition.Id, definition);
            }
            AccountData.OnLoaded += OnAccountLoaded;
        }

        private void OnDestroy()
        {
            AccountData.OnLoaded -= OnAccountLoaded;
        }

        private void OnAccountLoaded()
        {
            // The hero the guild last picked (none yet: 0) is the one of the next run.
            if (Enum.IsDefined(typeof(HeroId), Account.SelectedHeroId))
            {
                GlobalManager.GameContext.SelectHeroId(Account.SelectedHeroId);
            }
            RefreshVaultViews();
        }

        private void LateUpdate()
        {
            if (_dirty)
            {
                _dirty = false;
                Account.Save();
            }
        }

        /// <returns>The item's definition, or null for an item with none.</returns>
        public ItemDefinition GetItemDefinition(ItemId itemId)
        {
            _itemDefinitions.TryGetValue(itemId, out ItemDefinition definition);
            return definition;
        }

        /// <returns>The item whose game entity has this id, or null when no item has it.</returns>
        public ItemDefinition FindItemDefinition(GameEntityId gameEntityId)
        {
            foreach (ItemDefinition definition in _itemDefinitions.Values)
            {
                if (definition.GameEntityReference != null && definition.GameEntityReference.ID == gameEntityId)
                {
                    return definition;
                }
            }
            return null;
        }

        public int GetItemQuantity(ItemId itemId)
        {
            return Account.GetVaultQuantity(itemId);
        }

        /// <summary>
        /// The amount of a guild resource: gold is the quantity of gold coins.
        /// </summary>
        public int GetResourceAmount(GuildResourceTypeEnum resourceType)
        {
            return resourceType == GuildResourceTypeEnum.GOLD ? GetItemQuantity(ItemId.ITEM_GOLD_COIN) : 0;
        }

        /// <returns>False, and nothing added, without a loaded campaign.</returns>
        public bool AddItem(ItemId itemId, int quantity)
        {
            if (!Account.IsLoaded)
            {
                return false;
            }
            SetQuantity(itemId, GetItemQuantity(itemId) + quantity);
            return true;
        }

        /// <returns>False, and nothing spent, when the vault holds less than the quantity.</returns>
        public bool SpendItem(ItemId itemId, int quantity)
        {
            if (GetItemQuantity(itemId) < quantity)
            {
                return false;
            }
            SetQuantity(itemId, GetItemQuantity(itemId) - quantity);
            return true;
        }

        /// <summary>
        /// Puts back what a failed payment had already spent.
        /// </summary>
        public void RefundItem(ItemId itemId, int quantity)
        {
            AddItem(itemId, quantity);
        }

        /// <summary>
        /// Empties a container into the vault.
        /// </summary>
        /// <returns>The stacks banked.</returns>
        public IReadOnlyList<ItemStack> MoveItemsToVault(ItemContainer container)
        {
            List<ItemStack> stacks = container.TakeAll();
            foreach (ItemStack stack in stacks)
            {
                AddItem(stack.definition.Id, stack.quantity);
                Debug.Log($"GUILD : {stack.quantity} x {stack.definition.Id} banked in the vault.");
            }
            return stacks;
        }

        /// <summary>
        /// Recomputes the guild level: one level per 100 banked experience, never lowered.
        /// </summary>
        public void UpdateGuildLevelState()
        {
            AccountData accountData = Account;
            int level = 1 + accountData.Xp / 100;
            if (level > accountData.GuildLevel)
            {
                accountData.GuildLevel = level;
                Debug.Log($"GUILD : the guild reaches level {level}.");
            }
        }

        private void SetQuantity(ItemId itemId, int quantity)
        {
            Account.SetVaultQuantity(itemId, quantity);
            _dirty = true;
            RefreshVaultViews();
        }

        /// <summary>
        /// Shows every item the vault holds, in item id order, in each vault view.
        /// </summary>
        private void RefreshVaultViews()
        {
            var held = new List<ItemDefinition>();
            foreach (ItemId itemId in Enum.GetValues(typeof(ItemId)))
            {
                ItemDefinition definition = GetItemDefinition(itemId);
                if (definition != null && GetItemQuantity(itemId) > 0)
                {
                    held.Add(definition);
                }
            }
            var vault = new ItemContainer(held.Count);
            foreach (ItemDefinition definition in held)
            {
                vault.GetSlot(held.IndexOf(definition)).Stack = new ItemStack(definition, GetItemQuantity(definition.Id));
            }
            foreach (InventoryControllerLogic view in _vaultViews)
            {
                view.SetContainer(vault);
            }
        }
    }
}
