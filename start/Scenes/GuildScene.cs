/*
 * Builds the guild part of the scene on top of what FrontScene made. It creates one Guild object
 * holding the card database, guild logic, market, alchemy, tutorial and mission backpack
 * components. It fills FrontScene's empty Heroes, Library, Market and Alchemy pages and adds a
 * background, a quantity dialog and a tooltip to the shared canvas. Build must run after
 * FrontScene.Build, whose statics it reads, and after the card content is registered, because the
 * database loads every definition under the Cards resource path at that moment. UI templates are
 * built once into static fields by BuildPrefabs; the page builders hand them to the controllers,
 * link the controllers through their fields and pass the managers to GlobalManager.
 */
using System;
using System.Collections.Generic;
using Cards;
using Cards.Shelves;
using Enums;
using Guild;
using Guild.Alchemy;
using Heroes;
using Inventory;
using Managers;
using Market;

using Start.Data;
using TMPro;
using Tutorial;
using UI;
using UI.Dialogs;
using UI.Guild;
using UI.GuildLibrary;
using UI.Hero;
using UI.Positioning;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The guild's part of DungeonScene: the card database, vault, market, alchemy and tutorial managers, the hub
    /// pages Heroes (Details and Deck tabs), Library, Market and Alchemy, the tooltip and the quantity dialog.
    /// Runs after the card content is registered.
    /// </summary>
    public static class GuildScene
    {
        /// <summary>
        /// UI templates shared by every Build call; BuildPrefabs fills them all in one pass and
        /// uses _cardPrefab as the sign that they already exist.
        /// </summary>
        private static CardUI _cardPrefab;
        private static CardSlotUI _deckSlotPrefab;
        private static LibraryCardDisplay _exhibitPrefab;
        private static LibraryHeroButtonController _heroButtonPrefab;
        private static CostWidgetController _costPrefab;
        private static TMP_Text _titlePrefab;
        private static Button _buttonPrefab;

        public static void Build()
        {
            // GuildContent.Register runs before the resource loads and content getters below, and
            // BuildPrefabs runs before any page builder reads the static templates.
            GuildContent.Register();
            BuildPrefabs();

            // All guild managers share one GameObject, so GuildLogic's backpack is found with
            // GetComponent on the same object.
            GameObject guild = new GameObject("Guild", typeof(CardDatabase), typeof(GuildLogic), typeof(MarketManager),
                typeof(AlchemyCraftingLogic), typeof(TutorialManager), typeof(GuildMissionBackpackInventoryController));
            CardDatabase database = guild.GetComponent<CardDatabase>();
            // The database receives a list built from every CardDefinition under Cards at this
            // moment, so a card registered after Build is missing from it; tile cards made by
            // MakeTileCard are not registered there and are absent too.
            StandIn.Content.Set(database, "_cards", new List<CardDefinition>(Resources.LoadAll<CardDefinition>("Cards")));
            StandIn.Content.Set(database, "_shelves", GuildContent.Shelves());
            GuildLogic guildLogic = guild.GetComponent<GuildLogic>();
            StandIn.Content.Set(guildLogic, "_missionBackpack", guild.GetComponent<GuildMissionBackpackInventoryController>());
            // The craft cue wraps the clip looked up by name.
            StandIn.Content.Set(guild.GetComponent<AlchemyCraftingLogic>(), "_craftSuccessCue", new Sound.SoundCue { Clip = Art.Clip("craft_success") });
            // Tutorial step ids are kept in this order: hub, deck, library, first run.
            StandIn.Content.Set(guild.GetComponent<TutorialManager>(), "_stepIds",
                new List<string> { "tutorial_hub", "tutorial_deck", "tutorial_library", "tutorial_first_run" });

            // Everything below hangs off FrontScene's canvas: the background is moved before all
            // existing nodes, while the dialog and tooltip come after them.
            Transform canvas = FrontScene.Canvas;
            BackgroundManager background = BuildBackground(canvas);
            QuantityDialogController quantityDialog = BuildQuantityDialog(canvas);
            BuildTooltip(canvas);

            // GlobalManager gets the database, the guild logic, the market and the quantity
            // dialog, each already wired.
            StandIn.Content.Set(FrontScene.GlobalManager, "_cardDatabase", database);
            StandIn.Content.Set(FrontScene.GlobalManager, "_guildLogic", guildLogic);
            StandIn.Content.Set(FrontScene.GlobalManager, "_marketManager", guild.GetComponent<MarketManager>());
            StandIn.Content.Set(FrontScene.GlobalManager, "_quantityDialogController", quantityDialog);

            // Both shortcuts live on one Shortcuts node and are created before the pages, since
            // the Heroes page needs both and the Library page needs the deck shortcut; each is
            // given the menu, the hub page and its target page.
            GameObject shortcuts = FrontContent.Node(canvas, "Shortcuts");
            HeroDeckShortcut deckShortcut = shortcuts.AddComponent<HeroDeckShortcut>();
            GuildLibraryShortcut libraryShortcut = shortcuts.AddComponent<GuildLibraryShortcut>();
            StandIn.Content.Set(libraryShortcut, "_menu", FrontScene.Menu);
            StandIn.Content.Set(libraryShortcut, "_mainPage", FrontScene.MainPage);
            StandIn.Content.Set(libraryShortcut, "_libraryPage", FrontScene.LibraryPage);

            BuildHeroesPage(background, deckShortcut, libraryShortcut);
            BuildLibraryPage(deckShortcut);
            // GuildLogic receives both vault grids in this order, market first, alchemy second;
            // each page builds its own grid through VaultView.
            var vaultViews = new List<InventoryControllerLogic>
            {
                BuildMarketPage(guild.GetComponent<MarketManager>()),
                BuildAlchemyPage(guild.GetComponent<AlchemyCraftingLogic>()),
            };
            StandIn.Content.Set(guildLogic, "_vaultViews", vaultViews);
        }

        // ------------------------------------------------------------------ heroes

        private static void BuildHeroesPage(BackgroundManager background, HeroDeckShortcut deckShortcut, GuildLibraryShortcut libraryShortcut)
        {
            Transform page = FrontScene.HeroesPage.transform;
            // The page controller is added to FrontScene's HeroesPage object, which already holds
            // the title and the Back button.
            HeroesPageController controller = page.gameObject.AddComponent<HeroesPageController>();

            Transform heroes = FrontContent.Node(page, "HeroChoice").transform;
            // Heroes are sorted by HeroId, so the buttons follow the enum order instead of the
            // dictionary's order.
            var heroList = new List<HeroDefinition>(HeroManager.GetHeroDefinitions().Values);
            heroList.Sort((a, b) => a.HeroId.CompareTo(b.HeroId));
            foreach (HeroDefinition hero in heroList)
            {
                // Hidden heroes get no button at all; locked heroes get a button that cannot be
                // clicked.
                if (!hero.Hidden)
                {
                    // The id is copied into a local that the lambda captures, so each button calls
                    // SelectHero with its own hero; this is a runtime AddListener, unlike the
                    // persistent listeners used elsewhere.
                    HeroId heroId = hero.HeroId;
                    Button heroButton = FrontContent.Button(heroes, "Hero_" + heroId, "");
                    heroButton.interactable = !hero.Locked;
                    heroButton.onClick.AddListener(() => controller.SelectHero(heroId));
                }
            }

            Button detailsTab = FrontContent.Button(page, "DetailsTab", "Details");
            // Only the Details tab button gets ClickButtonOnEnable, and only the Deck page starts
            // inactive.
            detailsTab.gameObject.AddComponent<ClickButtonOnEnable>();
            Button deckTab = FrontContent.Button(page, "DeckTab", "Deck");
            Page details = Tab(page, "Details");
            Page deck = Tab(page, "Deck");
            deck.gameObject.SetActive(false);
            // Each tab button opens its own page and then closes the other with CloseInstant;
            // persistent listeners run in the order they were added.
            detailsTab.onClick.AddPersistentListener(details, "Open");
            detailsTab.onClick.AddPersistentListener(deck, "CloseInstant");
            deckTab.onClick.AddPersistentListener(deck, "Open");
            deckTab.onClick.AddPersistentListener(details, "CloseInstant");

            // Details tab
            HeroDetailController detail = details.gameObject.AddComponent<HeroDetailController>();
            // The trait panel shares the Details object with the detail controller, which receives
            // it as _traitPanelController; the HP, AP and Hand size labels are fixed texts beside
            // the value texts the controller receives.
            TraitPanelController traits = details.gameObject.AddComponent<TraitPanelController>();
            StandIn.Content.Set(traits, "_traitsText", FrontContent.Text(details.transform, "Traits", ""));
            StandIn.Content.Set(detail, "_nameText", FrontContent.Text(details.transform, "Name", ""));
            StandIn.Content.Set(detail, "_descriptionText", FrontContent.Text(details.transform, "Description", ""));
            FrontContent.Text(details.transform, "HPLabel", "HP");
            StandIn.Content.Set(detail, "_hpValueText", FrontContent.Text(details.transform, "HP", ""));
            FrontContent.Text(details.transform, "APLabel", "AP");
            StandIn.Content.Set(detail, "_apValueText", FrontContent.Text(details.transform, "AP", ""));
            FrontContent.Text(details.transform, "HandSizeLabel", "Hand size");
            StandIn.Content.Set(detail, "_handSizeValueText", FrontContent.Text(details.transform, "HandSize", ""));
            // The detail controller shares the background made by BuildBackground.
            StandIn.Content.Set(detail, "_backgroundManager", background);
            StandIn.Content.Set(detail, "_traitPanelController", traits);

            // Deck tab: the roster, its pages, the deck and the way to the library
            GameObject rosterObject = FrontContent.Node(deck.transform, "Roster");
            // The roster receives the card UI template as a GameObject and RosterArea as its area;
            // the Hero cards and Guild cards buttons switch it by method name between the hero and
            // common rosters.
            CardRosterController roster = rosterObject.AddComponent<CardRosterController>();
            RectTransform rosterArea = (RectTransform)FrontContent.Node(rosterObject.transform, "RosterArea").transform;
            StandIn.Content.Set(roster, "_cardUIPrefab", _cardPrefab.gameObject);
            StandIn.Content.Set(roster, "_cardUIArea", rosterArea);
            Button heroCards = FrontContent.Button(deck.transform, "HeroCards", "Hero cards");
            heroCards.onClick.AddPersistentListener(roster, "SelectHeroRoster");
            Button guildCards = FrontContent.Button(deck.transform, "GuildCards", "Guild cards");
            guildCards.onClick.AddPersistentListener(roster, "SelectCommonRoster");

            GameObject pagination = FrontContent.Node(deck.transform, "Pages");
            // The pagination widget's controller is the roster itself, and its Previous and Next
            // buttons and page text are its own children.
            PaginationWidget widget = pagination.AddComponent<PaginationWidget>();
            StandIn.Content.Set(widget, "_controller", roster);
            StandIn.Content.Set(widget, "_previousButton", FrontContent.Button(pagination.transform, "Previous", "Previous"));
            StandIn.Content.Set(widget, "_nextButton", FrontContent.Button(pagination.transform, "Next", "Next"));
            StandIn.Content.Set(widget, "_pageText", FrontContent.Text(pagination.transform, "Page", ""));

            FrontContent.Text(deck.transform, "DeckLabel", "Cards in deck");
            TMP_Text deckCount = FrontContent.Text(deck.transform, "DeckCount", "");
            RectTransform deckArea = (RectTransform)FrontContent.Node(deck.transform, "DeckList").transform;

            Button toLibrary = FrontContent.Button(deck.transform, "GoToLibrary", "Go to library");
            DeckGoToLibraryButton toLibraryButton = toLibrary.gameObject.AddComponent<DeckGoToLibraryButton>();
            StandIn.Content.Set(toLibraryButton, "_button", toLibrary);
            StandIn.Content.Set(toLibraryButton, "_shortcut", libraryShortcut);

            // The page controller is given the detail controller, the roster, the roster and deck
            // areas, the deck slot template, the deck count and the HeroChoice node that holds the
            // hero buttons.
            StandIn.Content.Set(controller, "_heroDetail", detail);
            StandIn.Content.Set(controller, "_roster", roster);
            StandIn.Content.Set(controller, "_rosterArea", rosterArea);
            StandIn.Content.Set(controller, "_deckArea", deckArea);
            StandIn.Content.Set(controller, "_deckSlotPrefab", _deckSlotPrefab);
            StandIn.Content.Set(controller, "_deckCountText", deckCount);
            StandIn.Content.Set(controller, "_heroChoice", heroes);

            // The deck shortcut gets the whole path to the Details tab: the menu, the hub page,
            // the Heroes page, the Details page and both tab buttons.
            StandIn.Content.Set(deckShortcut, "_menu", FrontScene.Menu);
            StandIn.Content.Set(deckShortcut, "_mainPage", FrontScene.MainPage);
            StandIn.Content.Set(deckShortcut, "_heroesPage", FrontScene.HeroesPage);
            StandIn.Content.Set(deckShortcut, "_detailsPage", details);
            StandIn.Content.Set(deckShortcut, "_detailsButton", detailsTab);
            StandIn.Content.Set(deckShortcut, "_deckButton", deckTab);
        }

        private static Page Tab(Transform parent, string name)
        {
            // A tab gets a Page component but no CanvasGroup, unlike the pages from NewPage, and
            // stays active unless the caller hides it.
            return FrontContent.Node(parent, name).AddComponent<Page>();
        }

        private static BackgroundManager BuildBackground(Transform canvas)
        {
            GameObject root = FrontContent.Node(canvas, "Background");
            // Moved to the first sibling, so it draws behind every canvas child built before it,
            // the menu included.
            root.transform.SetAsFirstSibling();
            BackgroundManager background = root.AddComponent<BackgroundManager>();
            // BackgroundManager receives two images, A and B, plus the black sprite.
            StandIn.Content.Set(background, "_imageA", FrontContent.Node(root.transform, "BackgroundA").AddComponent<Image>());
            StandIn.Content.Set(background, "_imageB", FrontContent.Node(root.transform, "BackgroundB").AddComponent<Image>());
            StandIn.Content.Set(background, "_blackSprite", Art.Sprite("black"));
            return background;
        }

        // ------------------------------------------------------------------ library

        private static void BuildLibraryPage(HeroDeckShortcut deckShortcut)
        {
            Transform page = FrontScene.LibraryPage.transform;

            GameObject selectorObject = FrontContent.Node(page, "HeroSelector");
            LibraryHeroSelectorController selector = selectorObject.AddComponent<LibraryHeroSelectorController>();
            // HeroButtons is shared: the selector places its buttons there, and the library
            // controller receives the same rect as _heroButtonArea.
            RectTransform heroButtons = (RectTransform)FrontContent.Node(selectorObject.transform, "HeroButtons").transform;
            StandIn.Content.Set(selector, "_buttonArea", heroButtons);
            StandIn.Content.Set(selector, "_buttonPrefab", _heroButtonPrefab);
            StandIn.Content.Set(selector, "_selectedNameText", FrontContent.Text(selectorObject.transform, "SelectedHero", ""));
            // The guild avatar sprite is passed to the selector alongside the hero button
            // template.
            StandIn.Content.Set(selector, "_guildAvatar", Art.Sprite("guild"));

            GameObject libraryObject = FrontContent.Node(page, "Shelves");
            GuildLibraryController library = libraryObject.AddComponent<GuildLibraryController>();

            Button toDeck = FrontContent.Button(page, "GoToDeck", "Go to deck");
            LibraryGoToDeckButton toDeckButton = toDeck.gameObject.AddComponent<LibraryGoToDeckButton>();
            StandIn.Content.Set(toDeckButton, "_button", toDeck);
            StandIn.Content.Set(toDeckButton, "_library", library);
            StandIn.Content.Set(toDeckButton, "_shortcut", deckShortcut);

            GameObject costObject = FrontContent.Node(page, "Cost");
            LibraryCostView costView = costObject.AddComponent<LibraryCostView>();
            // The Cost node is both the cost view's host and its cost area.
            StandIn.Content.Set(costView, "_costArea", (RectTransform)costObject.transform);
            StandIn.Content.Set(costView, "_costWidgetPrefab", _costPrefab);

            GameObject zoomObject = FrontContent.Node(page, "Zoom");
            // blocksRaycasts set to false on the zoom overlay lets pointer events pass through the
            // zoomed card to whatever lies below it.
            zoomObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            LibraryCardDisplay zoomDisplay = FrontContent.Node(zoomObject.transform, "ZoomCard").AddComponent<LibraryCardDisplay>();
            StandIn.Content.Set(zoomDisplay, "_area", (RectTransform)zoomDisplay.transform);
            StandIn.Content.Set(zoomDisplay, "_cardPrefab", _cardPrefab);
            // The zoom component sits on the Shelves object, not on the Zoom node; it gets the
            // Zoom rect as its root and the ZoomCard display.
            LibraryCardZoom zoom = libraryObject.AddComponent<LibraryCardZoom>();
            StandIn.Content.Set(zoom, "_root", (RectTransform)zoomObject.transform);
            StandIn.Content.Set(zoom, "_display", zoomDisplay);

            // The library controller receives the selector, the zoom, the cost view, the Shelves
            // rect and the three templates for shelf titles, research buttons and exhibits.
            StandIn.Content.Set(library, "_heroSelector", selector);
            StandIn.Content.Set(library, "_heroButtonArea", heroButtons);
            StandIn.Content.Set(library, "_zoom", zoom);
            StandIn.Content.Set(library, "_costView", costView);
            StandIn.Content.Set(library, "_shelfArea", (RectTransform)libraryObject.transform);
            StandIn.Content.Set(library, "_shelfTitlePrefab", _titlePrefab);
            StandIn.Content.Set(library, "_shelfResearchPrefab", _buttonPrefab);
            StandIn.Content.Set(library, "_exhibitPrefab", _exhibitPrefab);
        }

        // ------------------------------------------------------------------ market and alchemy

        private static InventoryControllerLogic BuildMarketPage(MarketManager market)
        {
            Transform page = FrontScene.MarketPage.transform;
            // The stock grid is placed above the vault grid that VaultView adds at the end.
            FrontContent.Text(page, "StockLabel", "For sale");
            GameObject stockObject = FrontContent.Node(page, "Stock");
            MarketInventoryController stock = stockObject.AddComponent<MarketInventoryController>();
            // The buy controller shares the Stock object and is passed to SlotGrid as both click
            // handler and price provider.
            MarketBuyInteractionController buy = stockObject.AddComponent<MarketBuyInteractionController>();
            SlotGrid(stock, stockObject.transform, "StockSlots", buy);
            // The market receives its offers, the gold icon and its stock view, while the page's
            // vault grid goes back to Build for GuildLogic.
            StandIn.Content.Set(market, "_offers", GuildContent.MarketOffers());
            StandIn.Content.Set(market, "_currencyIcon", Art.Sprite("gold"));
            StandIn.Content.Set(market, "_stockView", stock);
            return VaultView(page);
        }

        private static InventoryControllerLogic BuildAlchemyPage(AlchemyCraftingLogic alchemy)
        {
            Transform page = FrontScene.AlchemyPage.transform;
            AlchemyPageController alchemyPage = page.gameObject.AddComponent<AlchemyPageController>();
            Transform recipes = FrontContent.Node(page, "Recipes").transform;
            var rows = new List<AlchemyPageController.RecipeRow>();
            // Recipes are loaded from the Alchemy resource path and sorted by Id, so the buttons
            // follow Id order; each button is named and labelled from its Id.
            var recipeList = new List<RecipeDefinition>(Resources.LoadAll<RecipeDefinition>("Alchemy"));
            recipeList.Sort((a, b) => a.Id.CompareTo(b.Id));
            foreach (RecipeDefinition recipe in recipeList)
            {
                Button craft = FrontContent.Button(recipes, "Craft_" + recipe.Id, recipe.Id.ToString());
                // Each craft button's persistent listener passes its own recipe to Craft, and each
                // row pairs that recipe with its button for the page controller.
                craft.onClick.AddPersistentListener(alchemyPage, nameof(AlchemyPageController.Craft), recipe);
                rows.Add(new AlchemyPageController.RecipeRow { Recipe = recipe, Button = craft });
            }
            StandIn.Content.Set(alchemyPage, "_alchemy", alchemy);
            StandIn.Content.Set(alchemyPage, "_rows", rows);
            return VaultView(page);
        }

        private static InventoryControllerLogic VaultView(Transform page)
        {
            FrontContent.Text(page, "VaultLabel", "Vault");
            GameObject vaultObject = FrontContent.Node(page, "Vault");
            InventoryControllerLogic vault = vaultObject.AddComponent<InventoryControllerLogic>();
            // A vault grid gets no handler, so both its click handler and its price provider are
            // null.
            SlotGrid(vault, vaultObject.transform, "VaultSlots", null);
            return vault;
        }

        private static void SlotGrid(InventoryControllerLogic grid, Transform parent, string areaName, MonoBehaviour handler)
        {
            // The same object fills both _clickHandler and _priceProvider, so a handler passed
            // here must serve both roles; every grid uses the shared button template for its
            // slots.
            StandIn.Content.Set(grid, "_slotArea", (RectTransform)FrontContent.Node(parent, areaName).transform);
            StandIn.Content.Set(grid, "_slotPrefab", _buttonPrefab);
            StandIn.Content.Set(grid, "_clickHandler", handler);
            StandIn.Content.Set(grid, "_priceProvider", handler);
        }

        // ------------------------------------------------------------------ dialogs

        private static QuantityDialogController BuildQuantityDialog(Transform canvas)
        {
            // The dialog object and its DialogRoot are stretched, so the root's Image covers the
            // canvas while the dialog is open; the widgets sit on a Panel that is not stretched.
            GameObject dialogObject = FrontScene.Stretch(FrontContent.Node(canvas, "QuantityDialog"));
            QuantityDialogController dialog = dialogObject.AddComponent<QuantityDialogController>();
            GameObject blocker = FrontScene.Stretch(FrontContent.Node(dialogObject.transform, "DialogRoot", typeof(Image)));
            Transform root = FrontContent.Node(blocker.transform, "Panel").transform;
            TMP_InputField quantity = FrontContent.Node(root, "Quantity").AddComponent<TMP_InputField>();

            StandIn.Content.Set(dialog, "_dialogRoot", blocker);
            StandIn.Content.Set(dialog, "_iconImage", FrontContent.Node(root, "Icon").AddComponent<Image>());
            StandIn.Content.Set(dialog, "_nameText", FrontContent.Text(root, "Name", ""));
            StandIn.Content.Set(dialog, "_unitPriceText", FrontContent.Text(root, "UnitPrice", ""));
            StandIn.Content.Set(dialog, "_quantityField", quantity);
            StandIn.Content.Set(dialog, "_minusButton", FrontContent.Button(root, "Minus", "-"));
            StandIn.Content.Set(dialog, "_plusButton", FrontContent.Button(root, "Plus", "+"));
            StandIn.Content.Set(dialog, "_maxButton", FrontContent.Button(root, "Max", "Max"));
            StandIn.Content.Set(dialog, "_totalText", FrontContent.Text(root, "Total", ""));
            FrontContent.Text(root, "BudgetLabel", "Gold:");
            StandIn.Content.Set(dialog, "_budgetText", FrontContent.Text(root, "Budget", ""));
            StandIn.Content.Set(dialog, "_currencyImage", FrontContent.Node(root, "Currency").AddComponent<Image>());
            Button confirm = FrontContent.Button(root, "Confirm", "");
            StandIn.Content.Set(dialog, "_confirmButton", confirm);
            // The confirm label is searched among the button's children, inactive ones included,
            // while the cancel button keeps the fixed label Cancel.
            StandIn.Content.Set(dialog, "_confirmLabel", confirm.GetComponentInChildren<TMP_Text>(true));
            StandIn.Content.Set(dialog, "_cancelButton", FrontContent.Button(root, "Cancel", "Cancel"));
            return dialog;
        }

        private static void BuildTooltip(Transform canvas)
        {
            GameObject tooltipObject = FrontContent.Node(canvas, "Tooltip");
            TooltipController tooltip = tooltipObject.AddComponent<TooltipController>();
            GameObject panel = FrontContent.Node(tooltipObject.transform, "TooltipPanel");
            StandIn.Content.Set(tooltip, "_panel", (RectTransform)panel.transform);
            StandIn.Content.Set(tooltip, "_text", FrontContent.Text(panel.transform, "TooltipText", ""));
            // The panel starts hidden after the tooltip controller has received it and its text.
            panel.SetActive(false);
        }

        // ------------------------------------------------------------------ prefabs

        /// <summary>The UI prefabs, built once (prefabs outlive the scene).</summary>
        private static void BuildPrefabs()
        {
            // A second Build reuses the templates from the first; only _cardPrefab is checked
            // because it is the first one assigned in this pass.
            if (_cardPrefab != null)
            {
                return;
            }

            // Roster / library card
            GameObject card = Prefab(null, "CardUI", typeof(CardUI), typeof(UIAdaptivePositioning), typeof(TooltipTrigger));
            ((RectTransform)card.transform).sizeDelta = new Vector2(120f, 170f);
            // Roster and library cards are laid out at 120 by 170 units.
            _cardPrefab = card.GetComponent<CardUI>();
            GameObject apBubble = Prefab(card, "APCost", typeof(Image));
            // The AtMax text reads MAX and is handed over as _lockOverlay.
            GameObject lockOverlay = Prefab(card, "AtMax", typeof(TextMeshProUGUI));
            lockOverlay.GetComponent<TMP_Text>().text = "MAX";
            GameObject counter = Prefab(card, "Counter");
            // Hit carries the card's input handler and its own Highlight child, which starts
            // hidden and is given to the handler as _hoverHighlight.
            GameObject hit = Prefab(card, "Hit", typeof(CardUIHandler));
            GameObject highlight = Prefab(hit, "Highlight");
            highlight.SetActive(false);
            StandIn.Content.Set(hit.GetComponent<CardUIHandler>(), "_hoverHighlight", highlight);
            StandIn.Content.Set(_cardPrefab, "_bodyImage", Prefab(card, "Body", typeof(Image)).GetComponent<Image>());
            // A 1x1 texture named tarot_body fills the tarot body field.
            StandIn.Content.Set(_cardPrefab, "_tarotBodyTexture", new Texture2D(1, 1) { name = "tarot_body" });
            StandIn.Content.Set(_cardPrefab, "_illustrationImage", Prefab(card, "Illustration", typeof(Image)).GetComponent<Image>());
            StandIn.Content.Set(_cardPrefab, "_typeText", Prefab(card, "Type", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            StandIn.Content.Set(_cardPrefab, "_nameText", Prefab(card, "Name", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            StandIn.Content.Set(_cardPrefab, "_descriptionText", Prefab(card, "Description", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            // The AP cost text is a child of the AP bubble, so hiding the bubble also hides the
            // text.
            StandIn.Content.Set(_cardPrefab, "_apCostText", Prefab(apBubble, "Cost", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            StandIn.Content.Set(_cardPrefab, "_apCostBubble", apBubble);
            StandIn.Content.Set(_cardPrefab, "_hpCostBubble", Prefab(card, "HPCost", typeof(Image)));
            StandIn.Content.Set(_cardPrefab, "_upgradeMarkText", Prefab(card, "UpgradeMark", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            StandIn.Content.Set(_cardPrefab, "_lockOverlay", lockOverlay);
            StandIn.Content.Set(_cardPrefab, "_counterOverlay", counter);
            // The count text sits inside the Counter overlay, so it is hidden together with that
            // overlay.
            StandIn.Content.Set(_cardPrefab, "_limitText", Prefab(counter, "Count", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            StandIn.Content.Set(_cardPrefab, "_keywordPopUpPositioning", card.GetComponent<UIAdaptivePositioning>());

            // Deck slot: a right click on its Hit child removes a copy
            GameObject slot = Prefab(null, "CardSlot", typeof(CardSlotUI));
            _deckSlotPrefab = slot.GetComponent<CardSlotUI>();
            GameObject slotHit = Prefab(slot, "Hit", typeof(CardSlotUIHandler));
            GameObject slotHighlight = Prefab(slotHit, "Highlight");
            slotHighlight.SetActive(false);
            StandIn.Content.Set(slotHit.GetComponent<CardSlotUIHandler>(), "_hoverHighlight", slotHighlight);
            // The slot's APCost node has no Image, unlike the card's, and its HPCost node has only
            // its RectTransform.
            GameObject slotAp = Prefab(slot, "APCost");
            StandIn.Content.Set(_deckSlotPrefab, "_illustrationImage", Prefab(slot, "Illustration", typeof(Image)).GetComponent<Image>());
            StandIn.Content.Set(_deckSlotPrefab, "_nameText", Prefab(slot, "Name", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            StandIn.Content.Set(_deckSlotPrefab, "_apCostText", Prefab(slotAp, "Cost", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            StandIn.Content.Set(_deckSlotPrefab, "_apCostBubble", slotAp);
            StandIn.Content.Set(_deckSlotPrefab, "_hpCostBubble", Prefab(slot, "HPCost"));

            // Plain text and button
            _titlePrefab = Prefab(null, "Title", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            // The plain button template comes from FrontContent.ButtonPrefab and is reused for
            // shelf research buttons and every inventory slot.
            _buttonPrefab = PrefabButton(null, "Button");

            // Library exhibit
            GameObject exhibit = Prefab(null, "Exhibit", typeof(LibraryCardDisplay));
            _exhibitPrefab = exhibit.GetComponent<LibraryCardDisplay>();
            // The exhibit uses its own rect as its area and shows cards from the card template at
            // a 0.5 scale, with a state text and its own research and upgrade buttons.
            StandIn.Content.Set(_exhibitPrefab, "_area", (RectTransform)exhibit.transform);
            StandIn.Content.Set(_exhibitPrefab, "_cardPrefab", _cardPrefab);
            StandIn.Content.Set(_exhibitPrefab, "_cardScale", 0.5f);
            StandIn.Content.Set(_exhibitPrefab, "_stateText", Prefab(exhibit, "State", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            StandIn.Content.Set(_exhibitPrefab, "_researchButton", PrefabButton(exhibit, "Research"));
            StandIn.Content.Set(_exhibitPrefab, "_upgradeButton", PrefabButton(exhibit, "Upgrade"));

            // Library hero button
            Button heroButton = PrefabButton(null, "HeroButton");
            // The hero button controller is added to the button's own object and linked back to
            // that button.
            _heroButtonPrefab = heroButton.gameObject.AddComponent<LibraryHeroButtonController>();
            StandIn.Content.Set(_heroButtonPrefab, "_button", heroButton);
            StandIn.Content.Set(_heroButtonPrefab, "_avatarImage", Prefab(heroButton.gameObject, "Avatar", typeof(Image)).GetComponent<Image>());
            StandIn.Content.Set(_heroButtonPrefab, "_selectedEffect", Prefab(heroButton.gameObject, "Selected", typeof(Image)).GetComponent<Image>());

            // Cost row
            GameObject cost = Prefab(null, "CostRow", typeof(CostWidgetController));
            // A cost row shows an icon, the item name and the amount.
            _costPrefab = cost.GetComponent<CostWidgetController>();
            StandIn.Content.Set(_costPrefab, "_iconImage", Prefab(cost, "Icon", typeof(Image)).GetComponent<Image>());
            StandIn.Content.Set(_costPrefab, "_nameText", Prefab(cost, "Item", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
            StandIn.Content.Set(_costPrefab, "_amountText", Prefab(cost, "Amount", typeof(TextMeshProUGUI)).GetComponent<TMP_Text>());
        }

        /// <summary>A UI template object (RectTransform first), under a template parent or alone.</summary>
        private static GameObject Prefab(GameObject parent, string name, params Type[] components)
        {
            // RectTransform is listed first so every template is a UI object from creation, with
            // the caller's components added after it.
            var types = new List<Type> { typeof(RectTransform) };
            types.AddRange(components);
            GameObject prefab = StandIn.Content.MakePrefab(name, types.ToArray());
            // A null parent leaves the template at the root, as the top-level templates are; a
            // child keeps its local layout because worldPositionStays is false.
            if (parent != null)
            {
                prefab.transform.SetParent(parent.transform, false);
            }
            return prefab;
        }

        private static Button PrefabButton(GameObject parent, string name)
        {
            // Button templates follow the same parenting rule as Prefab.
            Button button = FrontContent.ButtonPrefab(name);
            if (parent != null)
            {
                button.transform.SetParent(parent.transform, false);
            }
            return button;
        }
    }
}
