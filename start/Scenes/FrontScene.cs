/*
 * Builds the front part of the scene in one call to Build: the campaign bootstrap, the object
 * holding the global managers, the UI canvas with its page stack, the root menu, the hub, the
 * settings page, the dialogs and the screen fade. Build wires each component by setting its
 * fields. It then publishes the pieces other builders need through the public statics, so
 * GuildScene and the rest must run after it and read GlobalManager, Canvas, Menu and the hub pages
 * from here. The order inside Build matters: the menu must exist before any page, and the settings
 * page must exist before the menus whose buttons open it.
 */
using Campaigns;
using Game;
using Managers;
using Quests;
using Settings;
using Start.Data;
using TMPro;
using UI;
using UI.Dialogs;
using UI.SettingsPage;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The front of DungeonScene: the campaign bootstrap, the GlobalManager object with the managers, the canvas
    /// with the root menu, the campaign hub and its pages, the settings page, the dialogs and the screen fade.
    /// The other areas' builders run after it and find what they extend through the statics below.
    /// </summary>
    public static class FrontScene
    {
        /// <summary>The scene's GlobalManager: builders set their manager fields on it.</summary>
        public static GlobalManager GlobalManager;

        /// <summary>The UI canvas.</summary>
        public static Transform Canvas;

        /// <summary>The menu page stack.</summary>
        public static MenuController Menu;

        /// <summary>The campaign hub's main page.</summary>
        public static Page MainPage;

        /// <summary>The hub's pages, empty but for their Back button: the other areas fill them.</summary>
        public static Page HeroesPage, LibraryPage, MarketPage, AlchemyPage, DungeonsPage;

        /// <summary>
        /// The settings page, built before the root menu and the hub so that their Settings buttons
        /// can pass it to MenuController.Push.
        /// </summary>
        public static Page SettingsPage;

        public static void Build()
        {
            FrontContent.RegisterStringTables();

            // The bootstrap is a separate root object, not a child of GlobalManager, and receives
            // the campaign and main menu configs.
            GameObject bootstrap = new GameObject("CampaignBootstrap", typeof(CampaignBootstrap));
            StandIn.Content.Set(bootstrap.GetComponent<CampaignBootstrap>(), "_campaignConfig", FrontContent.CampaignConfig);
            StandIn.Content.Set(bootstrap.GetComponent<CampaignBootstrap>(), "_mainMenuConfig", FrontContent.MainMenuConfig);

            // All global managers sit on one GameObject, so the fields below link GlobalManager to
            // its siblings with GetComponent on that same object.
            GameObject managers = new GameObject("GlobalManager", typeof(GlobalManager), typeof(GameContext), typeof(LocalizationManager),
                typeof(MenuManager), typeof(SettingsService));
            GlobalManager = managers.GetComponent<GlobalManager>();
            StandIn.Content.Set(managers.GetComponent<SettingsService>(), "_config", FrontContent.SettingsConfig);
            StandIn.Content.Set(managers.GetComponent<SettingsService>(), "_audioMixer", FrontContent.Mixer);
            StandIn.Content.Set(GlobalManager, "_gameContext", managers.GetComponent<GameContext>());
            StandIn.Content.Set(GlobalManager, "_localizationManager", managers.GetComponent<LocalizationManager>());
            StandIn.Content.Set(GlobalManager, "_menuManager", managers.GetComponent<MenuManager>());

            // Quests are built before any UI, as an independent root object.
            BuildQuests();

            GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(CanvasScaleTarget));
            CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // With ScaleWithScreenSize and the scaler's default width match, the UI scales by
            // screen width over 1920: at 3840x2160 everything is drawn twice as large, and at
            // 1280x720 at two thirds.
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            // Published before any page is built, because NewPage and the later builders parent
            // their nodes under Canvas and Menu.
            Canvas = canvas.transform;

            // Menu must be set before BuildSettingsPage, since NewPage parents every page under
            // Menu.transform; a null Menu would fail there.
            Menu = FrontContent.Node(Canvas, "Menu", typeof(MenuController)).GetComponent<MenuController>();
            // Built before the root menu and the hub because their Settings buttons store
            // SettingsPage as the Push argument when the listener is added; building it later
            // would store null.
            SettingsPage = BuildSettingsPage();
            BuildRootMenu(managers.GetComponent<MenuManager>());
            BuildHub(managers.GetComponent<MenuManager>());
            // Dialogs come after the menu, so they are later children of the canvas and draw above
            // the pages.
            BuildDialogs();
            // The fade is added last among the front's canvas children, so it draws above the menu
            // and the dialogs.
            BuildScreenFade();
        }

        /// <summary>The quests the campaign milestones and the migration look for.</summary>
        private static void BuildQuests()
        {
            GameObject quests = new GameObject("Quests");
            GameObject portal = new GameObject("quest_story_guild_portal", typeof(Quest), typeof(StoryQuest));
            portal.transform.SetParent(quests.transform, false);
            // The quest's _id matches its object name, and StoryQuest is linked to the Quest on
            // its own object.
            StandIn.Content.Set(portal.GetComponent<Quest>(), "_id", "quest_story_guild_portal");
            StandIn.Content.Set(portal.GetComponent<StoryQuest>(), "_quest", portal.GetComponent<Quest>());
        }

        private static Page NewPage(string name, string title)
        {
            // Pages are children of the menu's object, carry a CanvasGroup and start inactive, so
            // only what the menu opens is shown.
            GameObject page = FrontContent.Node(Menu.transform, name, typeof(CanvasGroup), typeof(Page));
            FrontContent.Text(page.transform, "Title", title);
            page.SetActive(false);
            return page.GetComponent<Page>();
        }

        private static void BuildRootMenu(MenuManager menuManager)
        {
            Page root = NewPage("RootMenu", "Campaigns");
            Transform slots = FrontContent.Node(root.transform, "Slots").transform;

            // The slot template is a separate prefab, not placed under the page; MenuManager
            // receives it together with the Slots node as _slotTemplate and _slotList, and its
            // texts start empty.
            GameObject slot = StandIn.Content.MakePrefab("Slot", typeof(RectTransform));
            FrontContent.Node(slot.transform, "Illustration", typeof(Image));
            FrontContent.Text(slot.transform, "Name", "");
            FrontContent.Text(slot.transform, "Act", "");
            FrontContent.Text(slot.transform, "PlayTime", "");
            // Each slot carries Load, Replace, Delete and New buttons, each named and labelled
            // with its action.
            foreach (string action in new[] { "Load", "Replace", "Delete", "New" })
            {
                FrontContent.Button(slot.transform, action, action);
            }

            Button continueButton = FrontContent.Button(root.transform, "Continue", "Continue");
            // nameof ties the persistent listener to the MenuManager method at compile time, so a
            // rename there is caught here instead of silently breaking the link.
            continueButton.onClick.AddPersistentListener(menuManager, nameof(MenuManager.Continue));
            Button newButton = FrontContent.Button(root.transform, "NewCampaign", "New campaign");
            newButton.onClick.AddPersistentListener(menuManager, nameof(MenuManager.NewCampaign));
            FrontContent.Button(root.transform, "Settings", "Settings").onClick.AddPersistentListener(Menu, nameof(MenuController.Push), SettingsPage);
            // These two buttons get empty labels and no listener here; MenuManager only receives
            // them.
            StandIn.Content.Set(menuManager, "_discordButton", FrontContent.Button(root.transform, "Discord", ""));
            StandIn.Content.Set(menuManager, "_guildRollButton", FrontContent.Button(root.transform, "GuildRoll", ""));
            // The exit button is placed last on the root page.
            ExitButton(root.transform);

            StandIn.Content.Set(menuManager, "_menu", Menu);
            StandIn.Content.Set(menuManager, "_rootPage", root);
            StandIn.Content.Set(menuManager, "_slotList", slots);
            StandIn.Content.Set(menuManager, "_slotTemplate", slot);
            StandIn.Content.Set(menuManager, "_continueButton", continueButton);
            StandIn.Content.Set(menuManager, "_newButton", newButton);
            StandIn.Content.Set(menuManager, "_menuTrack", FrontContent.MenuTrack);
        }

        /// <summary>The campaign hub (decision 3): a page per section, Settings, Leave campaign, Exit.</summary>
        private static void BuildHub(MenuManager menuManager)
        {
            // MainPage must be assigned before HubSection runs, because each section adds its
            // opening button to MainPage.
            MainPage = NewPage("Hub", "Guild hall");
            TMP_Text guildName = FrontContent.Text(MainPage.transform, "GuildName", "");

            // Hub buttons appear on MainPage in call order, after the GuildName text and before
            // Settings, Leave campaign and Exit.
            HeroesPage = HubSection("Heroes", "Heroes");
            LibraryPage = HubSection("Library", "Library");
            MarketPage = HubSection("Market", "Market");
            AlchemyPage = HubSection("Alchemy", "Alchemy");
            DungeonsPage = HubSection("Dungeons", "Dungeons");

            FrontContent.Button(MainPage.transform, "Settings", "Settings").onClick.AddPersistentListener(Menu, nameof(MenuController.Push), SettingsPage);
            Button leave = FrontContent.Button(MainPage.transform, "LeaveCampaign", "Leave campaign");
            // The leave and exit commands are components added to their own buttons, which call
            // them through persistent listeners.
            CommandLeaveCampaign leaveCommand = leave.gameObject.AddComponent<CommandLeaveCampaign>();
            leave.onClick.AddPersistentListener(leaveCommand, nameof(CommandLeaveCampaign.LeaveCampaign));
            ExitButton(MainPage.transform);

            StandIn.Content.Set(menuManager, "_hubPage", MainPage);
            StandIn.Content.Set(menuManager, "_guildNameText", guildName);
        }

        /// <summary>A hub button and the page it opens ("HeroesPage"...), with the page's Back button.</summary>
        private static Page HubSection(string name, string title)
        {
            // The page name gets a Page suffix, so HubSection with Heroes makes HeroesPage while
            // the hub button keeps the plain name Heroes; Back pops the stack and the hub button
            // pushes this page.
            Page page = NewPage(name + "Page", title);
            FrontContent.Button(page.transform, "Back", "Back").onClick.AddPersistentListener(Menu, nameof(MenuController.Pop));
            FrontContent.Button(MainPage.transform, name, title).onClick.AddPersistentListener(Menu, nameof(MenuController.Push), page);
            return page;
        }

        private static void ExitButton(Transform parent)
        {
            Button exit = FrontContent.Button(parent, "Exit", "Exit");
            CommandGameExitToDesktop command = exit.gameObject.AddComponent<CommandGameExitToDesktop>();
            exit.onClick.AddPersistentListener(command, nameof(CommandGameExitToDesktop.ExitToDesktop));
        }

        /// <summary>One row per setting: its label, its current value (a button opening the choices) and the choice list.</summary>
        private static Page BuildSettingsPage()
        {
            Page page = NewPage("SettingsPage", "Settings");
            // The settings page is set to enter with a fade.
            StandIn.Content.Set(page, "_entryMode", EntryMode.FADE);

            // One choice template button is shared by all seven rows.
            Button choiceTemplate = FrontContent.ButtonPrefab("Choice");
            // Rows appear in call order, and each is tied to its setting through the key constant
            // taken from SettingsService.
            SettingRow(page.transform, "AnimationSpeed", "Animation speed", SettingsService.AnimationSpeedKey, choiceTemplate);
            SettingRow(page.transform, "UiScale", "Interface size", SettingsService.UiScaleKey, choiceTemplate);
            SettingRow(page.transform, "MuteUnfocused", "Mute in background", SettingsService.MuteUnfocusedKey, choiceTemplate);
            SettingRow(page.transform, "MasterVolume", "Master volume", SettingsService.MasterVolumeKey, choiceTemplate);
            SettingRow(page.transform, "MusicVolume", "Music volume", SettingsService.MusicVolumeKey, choiceTemplate);
            SettingRow(page.transform, "EffectsVolume", "Effects volume", SettingsService.EffectsVolumeKey, choiceTemplate);
            SettingRow(page.transform, "InterfaceVolume", "Interface volume", SettingsService.InterfaceVolumeKey, choiceTemplate);
            FrontContent.Button(page.transform, "Back", "Back").onClick.AddPersistentListener(Menu, nameof(MenuController.Pop));
            return page;
        }

        private static void SettingRow(Transform page, string name, string label, string key, Button choiceTemplate)
        {
            // The row object itself carries the SettingChoiceList; its Value button toggles the
            // list, whose root is the Choices node.
            GameObject row = FrontContent.Node(page, name, typeof(SettingChoiceList));
            FrontContent.Text(row.transform, "Label", label);
            Button value = FrontContent.Button(row.transform, "Value", "");
            GameObject choices = FrontContent.Node(row.transform, "Choices");

            SettingChoiceList list = row.GetComponent<SettingChoiceList>();
            StandIn.Content.Set(list, "_settingKey", key);
            // The value label is taken with GetComponent from the Value button's own object, not
            // from a child.
            StandIn.Content.Set(list, "_valueLabel", value.GetComponent<TMP_Text>());
            StandIn.Content.Set(list, "_listRoot", choices.transform);
            StandIn.Content.Set(list, "_choiceTemplate", choiceTemplate);
            value.onClick.AddPersistentListener(list, nameof(SettingChoiceList.Toggle));
        }

        private static void BuildDialogs()
        {
            // The Dialogs node and every dialog root are stretched over the canvas, so an open
            // dialog's Image root covers the whole screen.
            Transform dialogs = Stretch(FrontContent.Node(Canvas, "Dialogs")).transform;

            GameObject confirmation = Stretch(FrontContent.Node(dialogs, "ConfirmationDialog", typeof(ConfirmationDialogController)));
            GameObject confirmationRoot = Stretch(FrontContent.Node(confirmation.transform, "DialogRoot", typeof(Image)));
            ConfirmationDialogController confirmationDialog = confirmation.GetComponent<ConfirmationDialogController>();
            StandIn.Content.Set(confirmationDialog, "_dialogRoot", confirmationRoot);
            StandIn.Content.Set(confirmationDialog, "_questionText", FrontContent.Text(confirmationRoot.transform, "Question", ""));
            ConfirmAndCancel(confirmationDialog, confirmationRoot.transform);
            // Both dialogs subscribe to the started event of the same cancel action, so one press
            // reaches both handlers; the subscriptions are not removed here.
            StandIn.InputActions.Get("cancel").started += confirmationDialog.OnCancel;

            GameObject textInput = Stretch(FrontContent.Node(dialogs, "TextInputDialog", typeof(TextInputDialogController)));
            GameObject textInputRoot = Stretch(FrontContent.Node(textInput.transform, "DialogRoot", typeof(Image)));
            // The text input dialog puts its widgets on a Panel whose RectTransform it receives as
            // _panelRect, while the confirmation dialog puts them straight on its root.
            GameObject panel = FrontContent.Node(textInputRoot.transform, "Panel");
            TextInputDialogController textInputDialog = textInput.GetComponent<TextInputDialogController>();
            StandIn.Content.Set(textInputDialog, "_dialogRoot", textInputRoot);
            StandIn.Content.Set(textInputDialog, "_panelRect", panel.GetComponent<RectTransform>());
            StandIn.Content.Set(textInputDialog, "_titleText", FrontContent.Text(panel.transform, "Title", ""));
            TMP_InputField input = FrontContent.Node(panel.transform, "Input", typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            // The input field caps typed text at 24 characters.
            input.characterLimit = 24;
            StandIn.Content.Set(textInputDialog, "_inputField", input);
            StandIn.Content.Set(textInputDialog, "_placeholderText", FrontContent.Text(panel.transform, "Placeholder", ""));
            ConfirmAndCancel(textInputDialog, panel.transform);
            StandIn.InputActions.Get("cancel").started += textInputDialog.OnCancel;

            // GlobalManager receives both dialogs only after each is fully wired.
            StandIn.Content.Set(GlobalManager, "_confirmationDialogController", confirmationDialog);
            StandIn.Content.Set(GlobalManager, "_textInputDialogController", textInputDialog);
        }

        /// <summary>Stretches the UI object over its parent, as a modal dialog's root and raycast blocker are laid out.</summary>
        public static GameObject Stretch(GameObject node)
        {
            RectTransform rect = node.GetComponent<RectTransform>();
            // Anchors from 0,0 to 1,1 with a zero sizeDelta make the rect exactly the parent's
            // size; under a 1920x1080 canvas the node becomes 1920x1080.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return node;
        }

        /// <summary>A dialog's Confirm and Cancel buttons, whose labels the dialog writes.</summary>
        private static void ConfirmAndCancel(Component dialog, Transform parent)
        {
            // Takes a plain Component so both dialog controllers can use it; each must have the
            // four fields named below, and each label is taken from its button's own object.
            Button confirm = FrontContent.Button(parent, "Confirm", "");
            StandIn.Content.Set(dialog, "_confirmButton", confirm);
            StandIn.Content.Set(dialog, "_confirmLabel", confirm.GetComponent<TMP_Text>());
            Button cancel = FrontContent.Button(parent, "Cancel", "");
            StandIn.Content.Set(dialog, "_cancelButton", cancel);
            StandIn.Content.Set(dialog, "_cancelLabel", cancel.GetComponent<TMP_Text>());
        }

        private static void BuildScreenFade()
        {
            // The overlay is a CanvasGroup on the Black child, so ScreenFade drives the black
            // image through that group.
            GameObject fade = FrontContent.Node(Canvas, "ScreenFade", typeof(ScreenFade));
            GameObject black = FrontContent.Node(fade.transform, "Black", typeof(CanvasGroup), typeof(Image));
            black.GetComponent<Image>().sprite = Art.Sprite("black");
            StandIn.Content.Set(fade.GetComponent<ScreenFade>(), "_overlay", black.GetComponent<CanvasGroup>());
        }
    }
}
