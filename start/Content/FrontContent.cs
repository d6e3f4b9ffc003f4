/*
 * Builds the front scenes' config assets, audio mixer, menu music and button cues on first
 * request, then caches each in a static field so every later read returns that same object. Config
 * and cue getters go through Asset and Group, and Group reads the cached mixer.
 * RegisterStringTables reads the localization text files from disk and registers each one as a
 * named resource. Node, Text and Button put UI objects together under a parent, and Dress gives
 * every button the cached click and hover cues.
 */
using System;
using System.IO;
using Campaigns;
using Settings;
using Sound;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Start.Data
{
    /// <summary>
    /// The front's assets (campaign and menu configs, settings config, the audio mixer, the menu music and the
    /// button cues, the string tables) and the small UI pieces the scene builders put together. Assets are made
    /// once and kept, as asset files would be.
    /// </summary>
    public static class FrontContent
    {
        private static CampaignConfig _campaignConfig;
        private static MainMenuConfig _mainMenuConfig;
        private static SettingsConfig _settingsConfig;
        private static AudioMixer _mixer;
        private static MusicTrack _menuTrack;
        private static SoundCue _clickCue;
        private static SoundCue _hoverCue;

        /// <summary>
        /// The mixer is created once, with the five volume parameters of AudioVolumeSettings. Group
        /// and every cue reach it through this getter, so the first cue request also creates the
        /// mixer.
        /// </summary>
        public static AudioMixer Mixer => _mixer ?? (_mixer = AudioMixer.Create("MainAudioMixer",
            AudioVolumeSettings.MasterParameter, AudioVolumeSettings.MusicParameter, AudioVolumeSettings.EffectsParameter,
            AudioVolumeSettings.InterfaceParameter, AudioVolumeSettings.AmbientParameter));

        /// <summary>A group of the main mixer: "Master", "Music", "Ui", "Tile" or "Ambient".</summary>
        public static AudioMixerGroup Group(string name) => AudioMixerGroup.Create(Mixer, name);

        public static CampaignConfig CampaignConfig
        {
            get
            {
                // Unity's == null is also true for a destroyed asset, so a destroyed config is
                // built again and its fields are filled again.
                if (_campaignConfig == null)
                {
                    // The extra fields are set only on this creation pass, never on later reads.
                    _campaignConfig = Asset<CampaignConfig>("CampaignConfig");
                    StandIn.Content.Set(_campaignConfig, "_actIllustrations", new[] { Art.Sprite("campaign_act_1"), Art.Sprite("campaign_act_2") });
                    StandIn.Content.Set(_campaignConfig, "_enterCampaignCue", new SoundCue { Clip = Art.Clip("enter_campaign", 1f), MixerGroup = Group("Ui") });
                }

                return _campaignConfig;
            }
        }

        public static MainMenuConfig MainMenuConfig
        {
            get
            {
                if (_mainMenuConfig == null)
                {
                    _mainMenuConfig = Asset<MainMenuConfig>("MainMenuConfig");
                    StandIn.Content.Set(_mainMenuConfig, "_discordUrl", "https://example.org/discord");
                    StandIn.Content.Set(_mainMenuConfig, "_guildRollUrl", "https://example.org/guild-roll");
                }

                return _mainMenuConfig;
            }
        }

        public static SettingsConfig SettingsConfig => _settingsConfig ?? (_settingsConfig = Asset<SettingsConfig>("SettingsConfig"));

        /// <summary>
        /// Makes an in-memory instance of the type and names it; nothing is loaded from disk.
        /// </summary>
        private static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// A 120-second clip routed to the "Music" group; the click and hover cues below use 0.2 s
        /// and 0.1 s clips on the "Ui" group.
        /// </summary>
        public static MusicTrack MenuTrack => _menuTrack ?? (_menuTrack = new MusicTrack { Clip = Art.Clip("menu_theme", 120f), MixerGroup = Group("Music") });

        public static SoundCue ClickCue => _clickCue ?? (_clickCue = new SoundCue { Clip = Art.Clip("ui_click", 0.2f), MixerGroup = Group("Ui") });

        public static SoundCue HoverCue => _hoverCue ?? (_hoverCue = new SoundCue { Clip = Art.Clip("ui_hover", 0.1f), MixerGroup = Group("Ui") });

        /// <summary>
        /// Registers every string table file of Resources/Localization (copied beside the program) as a TextAsset
        /// under "Localization/&lt;file name&gt;".
        /// </summary>
        public static void RegisterStringTables()
        {
            // Only the folder's top level is searched. Directory.GetFiles throws when the folder
            // does not exist, and nothing here catches that.
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", LocalizationFolder);
            foreach (string file in Directory.GetFiles(folder, "*.txt"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                TextAsset table = new TextAsset(File.ReadAllText(file)) { name = name };
                // A file fr.txt becomes the key TableFolder + "/fr", with a table named fr that
                // holds the file's whole text.
                StandIn.Content.RegisterResource(LocalizationFolder + "/" + name, table);
            }
        }

        private const string LocalizationFolder = Managers.LocalizationManager.TableFolder;

        /// <summary>A UI object (RectTransform) under the parent, with these components.</summary>
        public static GameObject Node(Transform parent, string name, params Type[] components)
        {
            // RectTransform goes first, so the new object gets a RectTransform in place of a plain
            // Transform; Node(p, "Row", typeof(Image)) builds the types [RectTransform, Image].
            Type[] types = new Type[components.Length + 1];
            types[0] = typeof(RectTransform);
            components.CopyTo(types, 1);
            GameObject node = new GameObject(name, types);
            // Passing false keeps the local position, rotation and scale, rather than keeping the
            // world pose under the new parent.
            node.transform.SetParent(parent, false);
            return node;
        }

        /// <summary>A text under the parent.</summary>
        public static TextMeshProUGUI Text(Transform parent, string name, string text)
        {
            TextMeshProUGUI label = Node(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>A button showing its label, with the menu's click and hover cues.</summary>
        public static Button Button(Transform parent, string name, string label)
        {
            return Dress(Node(parent, name, ButtonComponents), label);
        }

        /// <summary>A button template (prefab) for Instantiate, dressed as <see cref="Button"/>.</summary>
        public static Button ButtonPrefab(string name)
        {
            // Lists the same three components as ButtonComponents, plus RectTransform, because
            // Dress needs all of them; the label starts empty.
            return Dress(StandIn.Content.MakePrefab(name, typeof(RectTransform), typeof(TextMeshProUGUI), typeof(Button), typeof(ButtonAudioSourcePlayer)), "");
        }

        private static readonly Type[] ButtonComponents = { typeof(TextMeshProUGUI), typeof(Button), typeof(ButtonAudioSourcePlayer) };

        private static Button Dress(GameObject node, string label)
        {
            node.GetComponent<TextMeshProUGUI>().text = label;
            ButtonAudioSourcePlayer player = node.GetComponent<ButtonAudioSourcePlayer>();
            StandIn.Content.Set(player, "_button", node.GetComponent<Button>());
            // The cues come from the cached getters, so their clips and groups are built once and
            // then shared by all buttons.
            StandIn.Content.Set(player, "_onClickCue", ClickCue);
            StandIn.Content.Set(player, "_onEnterCue", HoverCue);
            return node.GetComponent<Button>();
        }
    }
}
