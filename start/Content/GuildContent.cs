/*
 * Builds the guild's definition assets in code and registers them as resources. Register creates
 * an item asset and a game entity for each ItemId, then the alchemy recipes, which look those
 * items up. Shelves must run after the card assets exist: it loads them, picks each hero's starter
 * cards, gives shelf cards upgrade levels, builds three shelves by CardId range and then creates
 * every hero with a starting deck made from its starters. Results live in static fields, so each
 * builder does its work once. MarketOffers only reads the item table, so Register must have run
 * before it is called.
 */
using System;
using System.Collections.Generic;
using Cards;
using Cards.Shelves;
using Cards.Shelves.Conditions;
using Cards.Upgrades;
using Enums;
using GameEntities;
using Guild.Alchemy;
using Heroes;
using Inventory;
using Market;
using Stats;
using UnityEngine;

namespace Start.Data
{
    /// <summary>
    /// The guild's definition assets: an item per ItemId (Resources "Items"), a hero per HeroId (Resources "Heroes"),
    /// a recipe per RecipeId (Resources "Alchemy"), the library shelves and the market's offers. Built once.
    /// </summary>
    public static class GuildContent
    {
        /// <summary>
        /// Filled once by Register and never cleared; a non-empty table is what tells Register it
        /// already ran.
        /// </summary>
        private static readonly Dictionary<ItemId, ItemDefinition> _items = new Dictionary<ItemId, ItemDefinition>();
        /// <summary>
        /// Stays null until the first Shelves call, then holds the cached list that later calls
        /// return.
        /// </summary>
        private static List<LibraryShelfDefinition> _shelves;

        /// <summary>Cards each hero starts with (owned from the start, two copies each in the starting deck).</summary>
        private const int StarterCardsPerHero = 3;

        /// <summary>
        /// Plain dictionary indexer, so asking for an id that Register has not added throws
        /// KeyNotFoundException; recipes, shelves and market offers all depend on it.
        /// </summary>
        private static ItemDefinition Item(ItemId id) => _items[id];

        /// <summary>Registers items, heroes and recipes; the shelves come from the card content, so call it after the cards.</summary>
        public static void Register()
        {
            // Makes Register safe to call more than once; Shelves calls it again on its first run.
            if (_items.Count > 0)
            {
                return;
            }
            foreach (ItemId id in Enum.GetValues(typeof(ItemId)))
            {
                // ITEM_NONE is left out and gets no asset, so Item(ItemId.ITEM_NONE) would throw.
                if (id != ItemId.ITEM_NONE)
                {
                    _items[id] = MakeItem(id);
                }
            }
            // Runs after every item exists, because each ingredient is resolved through Item.
            MakeRecipes();
        }

        // ------------------------------------------------------------------ items

        private static ItemDefinition MakeItem(ItemId id)
        {
            // Relies on every registered id's name starting with "ITEM_". For example, ITEM_GEMS
            // gives "GEMS", the entity name "item_gems" and the icon "icon_gems".
            string shortName = id.ToString().Substring("ITEM_".Length);
            GameObject entityObject = StandIn.Content.MakePrefab("Entity_" + shortName, typeof(GameEntity));
            GameEntity entity = entityObject.GetComponent<GameEntity>();
            // The entity's id is set only when GameEntityId has a member spelled exactly like the
            // short name; otherwise it keeps its default value.
            if (Enum.TryParse(shortName, out GameEntityId entityId))
            {
                StandIn.Content.Set(entity, "_ID", entityId);
            }
            StandIn.Content.Set(entity, "_name", "item_" + shortName.ToLowerInvariant());
            StandIn.Content.Set(entity, "_inventoryIconIllustration", Art.Sprite("icon_" + shortName.ToLowerInvariant()));

            ItemDefinition item = ScriptableObject.CreateInstance<ItemDefinition>();
            item.name = id.ToString();
            StandIn.Content.Set(item, "_id", id);
            StandIn.Content.Set(item, "_gameEntityReference", entity);
            StandIn.Content.Set(item, "_quality", Quality(id));
            // Only prestige XP is marked as spendable XP.
            StandIn.Content.Set(item, "_isSpendableXp", id == ItemId.ITEM_PRESTIGE_XP);
            // Only the lifestone and the action pendant are flagged to return from a mission; both
            // are ARCANE in Quality.
            StandIn.Content.Set(item, "_returnsFromMission", id == ItemId.ITEM_LIFESTONE || id == ItemId.ITEM_ACTION_PENDANT);
            // The resource path is "Items/" plus the full enum name, for example
            // "Items/ITEM_GEMS".
            StandIn.Content.RegisterResource("Items/" + id, item);
            return item;
        }

        /// <summary>
        /// Maps an item to its quality tier. Any id not listed, including ones added to ItemId
        /// later, falls to COMMON.
        /// </summary>
        private static ItemQualityEnum Quality(ItemId id)
        {
            switch (id)
            {
                case ItemId.ITEM_ANIMAGIC_CORE:
                case ItemId.ITEM_COLOSSUS_CORE:
                case ItemId.ITEM_WAYGATE_STONE:
                    return ItemQualityEnum.RARE;
                case ItemId.ITEM_IRON_PASSE_PARTOUT:
                case ItemId.ITEM_SILVER_PASSE_PARTOUT:
                case ItemId.ITEM_GOLDEN_PASSE_PARTOUT:
                    return ItemQualityEnum.MAGIC;
                case ItemId.ITEM_LIFESTONE:
                case ItemId.ITEM_ACTION_PENDANT:
                    return ItemQualityEnum.ARCANE;
                default:
                    return ItemQualityEnum.COMMON;
            }
        }

        /// <summary>
        /// Used for both recipe inputs and recipe outcomes, so the quantity means either units
        /// consumed or units produced.
        /// </summary>
        private static RecipeIngredient Ingredient(ItemId id, int quantity) => new RecipeIngredient { Item = Item(id), Quantity = quantity };

        // ------------------------------------------------------------------ recipes

        private static void MakeRecipes()
        {
            // Each line reads: recipe, produced item, units produced, then inputs. For example,
            // gem powder yields 2 from 1 gem, while red crystal dust takes 2 crystals for 1 dust.
            Recipe(RecipeId.RECIPE_RED_CRYSTAL_DUST, ItemId.ITEM_RED_CRYSTAL_DUST, 1, Ingredient(ItemId.ITEM_RED_CRYSTALS, 2));
            Recipe(RecipeId.RECIPE_GEM_POWDER, ItemId.ITEM_GEM_POWDER, 2, Ingredient(ItemId.ITEM_GEMS, 1));
            Recipe(RecipeId.RECIPE_AZURE_CRYSTAL_DUST, ItemId.ITEM_AZURE_CRYSTAL_DUST, 1, Ingredient(ItemId.ITEM_AZURE_CRYSTALS, 2));
            // The higher tiers consume lower-tier outputs, such as dust or powder, plus a core, so
            // they depend on the simpler recipes above.
            Recipe(RecipeId.RECIPE_WAYGATE_STONE, ItemId.ITEM_WAYGATE_STONE, 1, Ingredient(ItemId.ITEM_ANIMAGIC_CORE, 1), Ingredient(ItemId.ITEM_GEM_POWDER, 2));
            Recipe(RecipeId.RECIPE_LIFESTONE, ItemId.ITEM_LIFESTONE, 1, Ingredient(ItemId.ITEM_RED_CRYSTAL_DUST, 3), Ingredient(ItemId.ITEM_COLOSSUS_CORE, 1));
            Recipe(RecipeId.RECIPE_ACTIONSTONE, ItemId.ITEM_ACTION_PENDANT, 1, Ingredient(ItemId.ITEM_AZURE_CRYSTAL_DUST, 3), Ingredient(ItemId.ITEM_COLOSSUS_CORE, 1));
            Recipe(RecipeId.RECIPE_IRON_PASSE_PARTOUT, ItemId.ITEM_IRON_PASSE_PARTOUT, 1, Ingredient(ItemId.ITEM_IRON_KEY, 2));
            Recipe(RecipeId.RECIPE_SILVER_PASSE_PARTOUT, ItemId.ITEM_SILVER_PASSE_PARTOUT, 1, Ingredient(ItemId.ITEM_SILVER_KEY, 2));
            Recipe(RecipeId.RECIPE_GOLDEN_PASSE_PARTOUT, ItemId.ITEM_GOLDEN_PASSE_PARTOUT, 1, Ingredient(ItemId.ITEM_GOLDEN_KEY, 2));
        }

        /// <summary>
        /// Every recipe is marked available by default, and its name key is the lowercased enum
        /// name, for example "recipe_lifestone".
        /// </summary>
        private static void Recipe(RecipeId id, ItemId outcome, int quantity, params RecipeIngredient[] ingredients)
        {
            RecipeDefinition recipe = ScriptableObject.CreateInstance<RecipeDefinition>();
            recipe.name = id.ToString();
            recipe.Id = id;
            recipe.Outcome = Ingredient(outcome, quantity);
            recipe.NameKey = id.ToString().ToLowerInvariant();
            recipe.Ingredients = new List<RecipeIngredient>(ingredients);
            recipe.AvailableByDefault = true;
            StandIn.Content.RegisterResource("Alchemy/" + id, recipe);
        }

        // ------------------------------------------------------------------ heroes and shelves

        /// <summary>
        /// The library shelves, made from the registered player cards (Resources "Cards") on the first call, with the heroes:
        /// BASE holds cards 1000-1016, SHELF_1 1017-1029, SHELF_2 1030-1042 (tarots and dungeon cards stay off the shelves).
        /// Each hero owns its first BASE cards from the start; every other shelf card must be researched.
        /// </summary>
        public static List<LibraryShelfDefinition> Shelves()
        {
            if (_shelves != null)
            {
                return _shelves;
            }
            Register();

            // Everything in Resources "Cards" is loaded, shelf cards or not; non-shelf cards still
            // get body art and a false availability flag below.
            var cards = new List<CardDefinition>(Resources.LoadAll<CardDefinition>("Cards"));
            // The guild's card views (roster, library, tarot preview) draw the body art too.
            foreach (CardDefinition card in cards)
            {
                if (card.CardBodyIllustration == null)
                {
                    // A 1x1 texture fills in only where a card has no body illustration, so
                    // authored art is never replaced.
                    StandIn.Content.Set(card, "_cardBodyIllustration", new Texture2D(1, 1) { name = "card_body" });
                }
            }
            // Sorting by CardId makes "first three" in the loop below mean the three lowest ids
            // per hero, and it keeps each shelf's list in ascending order.
            cards.Sort((a, b) => a.CardId.CompareTo(b.CardId));

            var starters = new Dictionary<HeroId, List<CardId>>();
            foreach (CardDefinition card in cards)
            {
                bool playerCard = IsShelfCard(card);
                if (!starters.TryGetValue(card.HeroId, out List<CardId> heroStarters))
                {
                    starters[card.HeroId] = heroStarters = new List<CardId>();
                }
                // A starter must be a shelf card in the BASE range and among the hero's first
                // three. For example, if a hero's BASE cards are 1002, 1005, 1009 and 1012, the
                // first three become starters and 1012 must be researched.
                bool starter = playerCard && (int)card.CardId <= 1016 && heroStarters.Count < StarterCardsPerHero;
                if (starter)
                {
                    heroStarters.Add(card.CardId);
                }
                // Set for every loaded card, so any card that is not a starter is explicitly
                // marked as not available immediately.
                StandIn.Content.Set(card, "_availableImmediately", starter);
                if (playerCard)
                {
                    AddUpgradeLevels(card);
                }
            }
            // From here on, only shelf cards remain for the shelf ranges.
            cards.RemoveAll(card => !IsShelfCard(card));

            _shelves = new List<LibraryShelfDefinition>
            {
                Shelf(LibraryShelfId.BASE, cards, 1000, 1016, null, Ingredient(ItemId.ITEM_TOME_PAGES, 3), Ingredient(ItemId.ITEM_TOME_PAGES, 5)),
                Shelf(LibraryShelfId.SHELF_1, cards, 1017, 1029, "quest_completed_quest_story_guild_portal",
                    Ingredient(ItemId.ITEM_TOME_PAGES, 5), Ingredient(ItemId.ITEM_TOME_PAGES, 8)),
                Shelf(LibraryShelfId.SHELF_2, cards, 1030, 1042, "quest_completed_quest_story_animagics",
                    Ingredient(ItemId.ITEM_TOME_PAGES, 8), Ingredient(ItemId.ITEM_TOME_PAGES, 12)),
            };

            // A hero asset is made for every HeroId, COMMON included. A hero with no starter cards
            // gets an empty list and therefore an empty starting deck.
            foreach (HeroId heroId in Enum.GetValues(typeof(HeroId)))
            {
                MakeHero(heroId, starters.TryGetValue(heroId, out List<CardId> heroStarters) ? heroStarters : new List<CardId>());
            }
            return _shelves;
        }

        /// <summary>
        /// A hero's player card: no tarot (never owned), no example card, no dungeon card of the guild's pool. Only these can
        /// be owned; every other card is dealt by the run itself.
        /// </summary>
        private static bool IsShelfCard(CardDefinition card)
        {
            // Dungeon cards are only excluded when they belong to COMMON; a hero's own dungeon
            // cards still count as shelf cards.
            bool dungeonCard = card.CardType == CardTypeEnum.DUNGEON_TILE || card.CardType == CardTypeEnum.DUNGEON_SPELL;
            // Enum.IsDefined drops cards whose HeroId value has no named member.
            return !card.Tarot && (int)card.CardId >= 1000 && Enum.IsDefined(typeof(HeroId), card.HeroId)
                   && !(dungeonCard && card.HeroId == HeroId.COMMON);
        }

        /// <summary>
        /// A shelf card authored without levels gets two: each adds 1 to the first number its effect declares
        /// (damage, heal...).
        /// </summary>
        private static void AddUpgradeLevels(CardDefinition card)
        {
            // Authored levels are kept as they are; only cards with none get the two generated
            // levels.
            if (card.MaxUpgradeLevel > 0)
            {
                return;
            }
            foreach (CardParameters.Parameter parameter in CardParameters.OfCard(card))
            {
                // Takes the first parameter whose owner is not the card itself. If every parameter
                // belongs to the card, or there are none, the card keeps zero levels.
                if (parameter.Owner != card)
                {
                    var levels = new List<CardUpgradeLevel>();
                    // Both levels carry the same ADD 1 change to that one parameter.
                    for (int level = 1; level <= 2; level++)
                    {
                        levels.Add(CardUpgradeLevel.Create(new[]
                        {
                            new CardParameterModification(parameter.Owner, parameter.Name, CardParameterOperation.ADD, 1),
                        }, null, null));
                    }
                    StandIn.Content.Set(card, "_upgradeLevels", levels);
                    // Stops after the first matching parameter, so only one number is ever
                    // upgraded.
                    return;
                }
            }
        }

        /// <summary>
        /// Collects the cards whose id lies in firstId..lastId, both ends included. The input is
        /// already sorted and filtered, so the shelf lists ascending shelf-card ids.
        /// </summary>
        private static LibraryShelfDefinition Shelf(LibraryShelfId id, List<CardDefinition> cards, int firstId, int lastId,
            string unlockProperty, RecipeIngredient randomCost, RecipeIngredient targetedCost)
        {
            LibraryShelfDefinition shelf = ScriptableObject.CreateInstance<LibraryShelfDefinition>();
            shelf.name = "Shelf_" + id;
            var cardIds = new List<CardId>();
            foreach (CardDefinition card in cards)
            {
                if ((int)card.CardId >= firstId && (int)card.CardId <= lastId)
                {
                    cardIds.Add(card.CardId);
                }
            }
            StandIn.Content.Set(shelf, "_id", id);
            StandIn.Content.Set(shelf, "_nameKey", "library_shelf_" + id.ToString().ToLowerInvariant());
            StandIn.Content.Set(shelf, "_cardIds", cardIds);
            StandIn.Content.Set(shelf, "_randomResearchCost", Cost(randomCost));
            StandIn.Content.Set(shelf, "_targetedResearchCost", Cost(targetedCost));
            // Level 1 (II) and level 2 (III), in tome pages then with gold.
            StandIn.Content.Set(shelf, "_upgradeCosts", new List<LibraryCost>
            {
                Cost(Ingredient(ItemId.ITEM_TOME_PAGES, targetedCost.Quantity)),
                Cost(Ingredient(ItemId.ITEM_TOME_PAGES, targetedCost.Quantity * 2), Ingredient(ItemId.ITEM_GOLD_COIN, 50)),
            });
            // BASE passes null and so gets no unlock conditions. The other shelves open once their
            // property reaches at least 1.
            if (unlockProperty != null)
            {
                StandIn.Content.Set(shelf, "_unlockConditions", new List<LibraryShelfUnlockCondition>
                {
                    new LibraryShelfUnlockConditionProperty { PropertyKey = unlockProperty, MinimumValue = 1 },
                });
            }
            return shelf;
        }

        /// <summary>
        /// Copies the params array into a fresh list, so each cost owns its own ingredient list.
        /// </summary>
        private static LibraryCost Cost(params RecipeIngredient[] ingredients) => new LibraryCost { Ingredients = new List<RecipeIngredient>(ingredients) };

        private static void MakeHero(HeroId id, List<CardId> starters)
        {
            // The same lowercase key feeds the name, description and trait label keys, for example
            // "hero_witch", "hero_witch_desc" and "hero_witch_trait".
            string key = "hero_" + id.ToString().ToLowerInvariant();
            HeroDefinition hero = ScriptableObject.CreateInstance<HeroDefinition>();
            hero.name = "Hero_" + id;
            StandIn.Content.Set(hero, "_heroId", id);
            // COMMON is the guild's shared pool of cards, no hero of its own.
            StandIn.Content.Set(hero, "_hidden", id == HeroId.COMMON);
            StandIn.Content.Set(hero, "_portrait", Art.Sprite("portrait_" + id.ToString().ToLowerInvariant()));
            StandIn.Content.Set(hero, "_avatar", Art.Sprite("avatar_" + id.ToString().ToLowerInvariant()));
            StandIn.Content.Set(hero, "_nameLabel", key);
            StandIn.Content.Set(hero, "_descriptionLabel", key + "_desc");
            // ADVENTURER gets 30 HP and WITCH 24; every other hero, COMMON included, gets 27. All
            // heroes get 3 action points and a hand size of 5.
            int hp = id == HeroId.ADVENTURER ? 30 : id == HeroId.WITCH ? 24 : 27;
            StandIn.Content.Set(hero, "_heroStatsDefinition", new HeroStatsDefinition
            {
                Values = new List<HeroStatsDefinition.StatValue>
                {
                    new HeroStatsDefinition.StatValue { Stat = StatID.HP_BASE, Value = hp },
                    new HeroStatsDefinition.StatValue { Stat = StatID.ACTION_POINT_MAX, Value = 3 },
                },
            });
            StandIn.Content.Set(hero, "_heroCardHandSize", 5);
            StandIn.Content.Set(hero, "_traitSet", new TraitSet
            {
                Traits = new List<TraitSet.Trait> { new TraitSet.Trait { NameKey = key + "_trait", DescriptionKey = key + "_trait_desc" } },
            });
            var deck = new List<CardId>();
            // Each starter goes into the deck twice, so three starters make a six-card deck.
            foreach (CardId cardId in starters)
            {
                deck.Add(cardId);
                deck.Add(cardId);
            }
            StandIn.Content.Set(hero, "_startingDeck", deck);
            // The hero is registered under "Heroes/" plus the enum name, the same pattern used for
            // items and recipes.
            StandIn.Content.RegisterResource("Heroes/" + id, hero);
        }

        // ------------------------------------------------------------------ market

        /// <summary>What the market sells: item, stock, unit price in gold.</summary>
        public static List<MarketManager.MarketOffer> MarketOffers()
        {
            // A new list is built on every call, so callers can change their copy without
            // affecting later calls.
            return new List<MarketManager.MarketOffer>
            {
                Offer(ItemId.ITEM_TOME_PAGES, 30, 10),
                Offer(ItemId.ITEM_RED_CRYSTALS, 20, 5),
                Offer(ItemId.ITEM_AZURE_CRYSTALS, 20, 6),
                Offer(ItemId.ITEM_GEMS, 10, 8),
                Offer(ItemId.ITEM_IRON_KEY, 5, 15),
                Offer(ItemId.ITEM_COLOSSUS_CORE, 3, 40),
            };
        }

        /// <summary>
        /// Quantity is the stock on offer and BuyPrice the gold price of one unit.
        /// </summary>
        private static MarketManager.MarketOffer Offer(ItemId id, int quantity, int price) =>
            new MarketManager.MarketOffer { Item = Item(id), Quantity = quantity, BuyPrice = price };
    }
}
