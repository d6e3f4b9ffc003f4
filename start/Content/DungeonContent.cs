/*
 * Builds the dungeon's prefabs and definitions in memory, once, on first use: event prefabs,
 * encounter controllers, game entities, encounter definitions and packs, the tileset, tile prefabs
 * with their cards, spell cards, and a dungeon source for each game mode. Every public accessor
 * calls Build first, and a static flag makes later calls return at once, so all callers share the
 * same objects. The build steps depend on each other in order. Events come before entities, which
 * reference event prefabs. Controllers and entities come before definitions, which pair them.
 * Definitions come before packs and tiles, and tile and spell cards fill the shared deck before
 * each source copies it. Component fields are filled by field name through StandIn.Content.Set,
 * and SetAll applies several of them at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Buffs;
using Cards;
using Dungeon;
using DungeonSpells;
using DungeonTileInteractions;
using DungeonTiles;
using Encounters;
using Encounters.EncounterInteractions;
using Encounters.SpawnLogics;
using Encounters.TrapEffects;
using Encounters.TriggerRequirements;
using Enums;
using Game.Save;
using GameEntities;
using GameEvents;
using GameEvents.EventStates;
using Interaction;
using Sound;
using Sprouts;
using Stats;
using TMPro;
using UI.Tooltip;
using UnityEngine;
using Utils;
using Visual;
using Visual.ActionVisualControllers;
using Visual.Cards;
using Visual.DamageNumbers;
using Visual.DungeonTileVisual;
using Visual.GameEntities;

namespace Start.Data
{
    /// <summary>
    /// The dungeon's assets: the tileset, the tile prefabs (2x2 quadrants, two slots per side), the encounter controller
    /// and game entity prefabs, the encounter definitions and packs, the event sequences, the tile cards and dungeon spell
    /// cards, and one dungeon source per game mode. Built once on first use, as asset files would be.
    /// </summary>
    public static class DungeonContent
    {
        /// <summary>
        /// Each side mask covers both slots of that side. W is built from O1 and O2, the enum's
        /// names for the west slots, so N | E | S | W opens all eight slots.
        /// </summary>
        private const TileConnectionsEnum N = TileConnectionsEnum.N1 | TileConnectionsEnum.N2;
        private const TileConnectionsEnum E = TileConnectionsEnum.E1 | TileConnectionsEnum.E2;
        private const TileConnectionsEnum S = TileConnectionsEnum.S1 | TileConnectionsEnum.S2;
        private const TileConnectionsEnum W = TileConnectionsEnum.O1 | TileConnectionsEnum.O2;

        /// <summary>
        /// The four corners of a tile. They index _quadrantCentres and _quadrantSlots, and a room
        /// is made of one or more of them.
        /// </summary>
        private enum Quadrant { NW, NE, SE, SW }

        /// <summary>
        /// The flag is set before any building starts (see Build). A call that re-enters Build
        /// during construction therefore returns early instead of recursing. If a step throws,
        /// later calls do not retry the build.
        /// </summary>
        private static bool _built;
        /// <summary>
        /// Holds only SINGLE, FLOORS and INFINITE, filled at the end of Build. Source throws
        /// KeyNotFoundException for any other mode.
        /// </summary>
        private static readonly Dictionary<GameModeEnum, DungeonSource> _sources = new Dictionary<GameModeEnum, DungeonSource>();
        /// <summary>
        /// Every entity prefab made by Entity, keyed by id. BuildDefinitions iterates over it, and
        /// SproutCard looks up sprout prefabs here. Registering the same id twice keeps the later
        /// prefab.
        /// </summary>
        private static readonly Dictionary<GameEntityId, GameObject> _entities = new Dictionary<GameEntityId, GameObject>();
        /// <summary>
        /// Filled by BuildDefinitions for every entity except sprouts. Pack and the level and
        /// per-floor tweaks index it directly, so an id without a definition throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<GameEntityId, EncounterDefinition> _definitions = new Dictionary<GameEntityId, EncounterDefinition>();
        /// <summary>
        /// Gets each tile card twice and each spell card once. MakeSource copies it, so every
        /// source owns a separate list.
        /// </summary>
        private static readonly List<CardDefinition> _deck = new List<CardDefinition>();

        private static GameObject _cardIconPrefab;
        private static GameObject _pickableController, _trapController, _doorController, _interactController, _sproutController, _exitController;
        private static GameObject _pickupEvent, _chestEvent, _doorEvent, _trapEvent, _failEvent, _fountainEvent, _harvestEvent, _exitEvent, _spellEvent;

        /// <summary>
        /// One tileset is built and shared by all three sources.
        /// </summary>
        private static DungeonTileset _tileset;
        /// <summary>What a spawner without a pack of its own draws from (GameSetupData's default).</summary>
        public static EncounterDefinitionPack DefaultPack { get; private set; }
        /// <summary>The encounter icon drawn on tile cards.</summary>
        public static GameObject CardIconPrefab
        {
            get
            {
                // Building before returning means the first read of the icon prefab creates the
                // whole content set.
                Build();
                return _cardIconPrefab;
            }
        }
        /// <summary>The refusal popup carrier (a short shake with a number spawner).</summary>
        public static GameObject FailEvent
        {
            get
            {
                // Every entity's fail reference points at this same prefab, which is made in
                // BuildEvents.
                Build();
                return _failEvent;
            }
        }

        /// <summary>
        /// Returns the shared source object for the mode, not a copy. Changes made to it are seen
        /// by every later caller.
        /// </summary>
        public static DungeonSource Source(GameModeEnum gameMode)
        {
            Build();
            return _sources[gameMode];
        }

        public static void Build()
        {
            if (_built)
            {
                return;
            }
            _built = true;
            // CombatContent must exist first. The steps below read its damage number prefab, the
            // Agony buff and its setup, the combat encounter prefab and the creature prefabs.
            CombatContent.Build();

            // The icon prefab is made before any entity, because Entity stores it in each entity's
            // _cardIconPrefab. Its empty "Value" text child is wired to the icon controller.
            _cardIconPrefab = StandIn.Content.MakePrefab("CardIcon", typeof(CardEncounterIconController));
            StandIn.Content.Set(_cardIconPrefab.GetComponent<CardEncounterIconController>(), "_valueText", Text(_cardIconPrefab, "Value", ""));

            // The order is fixed by the data flow. Events feed entities, controllers and entities
            // feed definitions, definitions feed packs and tiles, and tiles and spells fill _deck
            // before the sources copy it.
            BuildEvents();
            BuildControllers();
            BuildEntities();
            BuildDefinitions();
            _tileset = BuildTileset();
            BuildTilesAndCards();
            BuildSpellCards();
            // A source is built only for these three modes. Any other mode has no entry in
            // _sources.
            foreach (GameModeEnum mode in new[] { GameModeEnum.SINGLE, GameModeEnum.FLOORS, GameModeEnum.INFINITE })
            {
                _sources[mode] = MakeSource(mode);
            }
        }

        // ------------------------------------------------------------------ events

        private static void BuildEvents()
        {
            // The pickup event lets interaction continue, disables the picked object when it ends,
            // and spawns numbers. Bounce is its starting state and Vanish follows it.
            _pickupEvent = EventRoot("Pickup", false, true, true);
            GameEventStateBounce bounce = State<GameEventStateBounce>(_pickupEvent, "Bounce", 0.3f, null);
            StandIn.Content.Set(bounce, "_hopEnabled", true);
            State<GameEventStateVanish>(_pickupEvent, "Vanish", 0.3f, bounce);

            // The chest event blocks interaction while it plays, disables the chest at the end and
            // shows numbers. It has one open state that rotates the lid by -100 over 0.3 s, pauses
            // 0.3 s, then fades out over 0.3 s.
            _chestEvent = EventRoot("OpenChest", true, true, true);
            GameEventStateOpenChest chest = State<GameEventStateOpenChest>(_chestEvent, "Open", 1f, null);
            SetAll(chest, ("_rotationTime", 0.3f), ("_rotationAngle", -100f), ("_pauseDuration", 0.3f), ("_fadeOutDuration", 0.3f));
            Sound(chest, "chest_open");

            // Like the chest event, but with no number spawner. The door rotates by 90 over 0.4 s
            // before pausing and fading.
            _doorEvent = EventRoot("OpenDoor", true, true, false);
            GameEventStateOpenDoor door = State<GameEventStateOpenDoor>(_doorEvent, "Open", 1f, null);
            SetAll(door, ("_rotationTime", 0.4f), ("_rotationAngle", 90f), ("_pauseDuration", 0.2f), ("_fadeOutDuration", 0.3f));
            Sound(door, "door_open");

            // The sprung state runs in PARALLEL mode and the shake state is chained after it. The
            // shake object also carries the trap sound and an ATTACK animation action.
            _trapEvent = EventRoot("TrapSprung", true, true, false);
            GameEventSprung sprung = State<GameEventSprung>(_trapEvent, "Sprung", 0.6f, null, GameEventStateMode.PARALLEL);
            SetAll(sprung, ("_sprungHeigth", 0.5f), ("_sprungDuration", 0.3f));
            GameEventShake shake = State<GameEventShake>(_trapEvent, "Shake", 0.6f, sprung);
            SetAll(shake, ("_shakeIntensity", 10f), ("_shakeDuration", 0.5f));
            Sound(shake, "trap_sprung");
            StandIn.Content.Set(shake.gameObject.AddComponent<GameEventStatePlayAnimation>(), "_animationName", AnimationEnum.ATTACK);

            // The refusal event does not block interaction or disable the refused object. It keeps
            // a number spawner, and its single 0.4 s shake is the only state.
            _failEvent = EventRoot("Refused", false, false, true);
            GameEventShake refusal = State<GameEventShake>(_failEvent, "Shake", 0.4f, null);
            SetAll(refusal, ("_shakeIntensity", 8f), ("_shakeDuration", 0.4f));

            // The fountain, harvest, exit and spell events each have one state with a sound on it.
            // Only the exit event blocks interaction.
            _fountainEvent = EventRoot("Fountain", false, false, false);
            Sound(State<GameEventStateBounce>(_fountainEvent, "Bounce", 0.4f, null), "fountain");

            _harvestEvent = EventRoot("Harvest", false, false, false);
            Sound(State<GameEventStateBounce>(_harvestEvent, "Bounce", 0.3f, null), "harvest");

            _exitEvent = EventRoot("Exit", true, false, false);
            Sound(State<GameEventState>(_exitEvent, "Leave", 0.5f, null), "exit");

            _spellEvent = EventRoot("DungeonSpell", false, false, false);
            Sound(State<GameEventState>(_spellEvent, "Cast", 0.3f, null), "dungeon_spell");
        }

        private static GameObject EventRoot(string name, bool inhibitsInteraction, bool disableTriggeringObjectOnEnd, bool numbers)
        {
            // Each event root carries a LifeTime next to its controller. Its name gets a
            // "GameEvent_" prefix, for example "GameEvent_Pickup".
            GameObject root = StandIn.Content.MakePrefab("GameEvent_" + name, typeof(GameEventController), typeof(LifeTime));
            GameEventController controller = root.GetComponent<GameEventController>();
            StandIn.Content.Set(controller, "_inhibitsInteraction", inhibitsInteraction);
            StandIn.Content.Set(controller, "_disableTriggeringObjectOnEnd", disableTriggeringObjectOnEnd);
            // Only roots asked for numbers get a "Numbers" child. That child's spawner uses
            // CombatContent.Number, which is why CombatContent is built first.
            if (numbers)
            {
                GameObject spawner = RunCards.Child(root, "Numbers", typeof(DamageNumberSpawner));
                StandIn.Content.Set(spawner.GetComponent<DamageNumberSpawner>(), "_damageNumberPrefab", CombatContent.Number);
            }
            return root;
        }

        /// <summary>
        /// An inactive state child; the first one starts the event, each later one follows the previous.
        /// </summary>
        private static T State<T>(GameObject root, string name, float seconds, GameEventState previous,
            GameEventStateMode mode = GameEventStateMode.SEQUENTIAL) where T : GameEventState
        {
            // Passing null as previous makes the new state the controller's starting state. If two
            // states are given null, the later one replaces the first as starting state. Passing
            // an earlier state sets that state's _nextState, again replacing any link it had
            // before.
            GameObject child = RunCards.Child(root, name, typeof(T));
            child.SetActive(false);
            T state = child.GetComponent<T>();
            // Every state gets the given duration and mode (SEQUENTIAL by default) and the
            // Presentation speed category.
            SetAll(state, ("_duration", seconds), ("_mode", mode), ("_speedCategory", Settings.AnimationSpeedCategory.Presentation));
            if (previous == null)
            {
                StandIn.Content.Set(root.GetComponent<GameEventController>(), "_startingState", state);
            }
            else
            {
                StandIn.Content.Set(previous, "_nextState", state);
            }
            return state;
        }

        private static void Sound(GameEventState state, string clip)
        {
            // The sound action sits on the state's own object, so each state object holds its
            // state and any actions added to it.
            GameEventActionPlaySound sound = state.gameObject.AddComponent<GameEventActionPlaySound>();
            StandIn.Content.Set(sound, "_cue", Cue(clip));
        }

        private static SoundCue Cue(string clip)
        {
            // Every cue built here goes to the "Tile" mixer group, including the plant and sprout
            // cues.
            return new SoundCue { Clip = Art.Clip(clip, 0.3f), MixerGroup = FrontContent.Group("Tile") };
        }

        // ------------------------------------------------------------------ encounter controllers

        private static void BuildControllers()
        {
            // The two flags are autoTriggerOnExplore and terminateOnTrigger. Pickables, traps,
            // sprouts and exits set both. Doors wait for a click and then terminate. Interact
            // controllers, used by fountains, neither auto-trigger nor terminate, so a fountain
            // can be used again.
            _pickableController = Controller<EncounterControllerPickable>("Pickable", true, true);
            // Traps also carry a buff manager and a buff target adapter, the parts a buff-applying
            // trap effect needs.
            _trapController = Controller<EncounterControllerTrap>("Trap", true, true, typeof(BuffManager), typeof(EncounterTrapBuffTargetAdapter));
            // The door controller carries a side connection and a spend-resource requirement. The
            // requirement's popup key is the message shown when the key is missing.
            _doorController = Controller<EncounterControllerDoor>("Door", false, true, typeof(DungeonTileSideConnection), typeof(TriggerRequirementSpendResource));
            StandIn.Content.Set(_doorController.GetComponent<TriggerRequirementSpendResource>(), "_popUpMessageKey", "popup_door_missing_key");
            _interactController = Controller<EncounterControllerInteract>("Interact", false, false);
            _sproutController = Controller<EncounterControllerSprout>("Sprout", true, true);
            _exitController = Controller<EncounterController>("Exit", true, true);
        }

        /// <summary>
        /// A controller prefab with its click target (off until the encounter is deployed) and its tooltip.
        /// </summary>
        private static GameObject Controller<T>(string name, bool autoTriggerOnExplore, bool terminateOnTrigger, params Type[] extra)
            where T : EncounterController
        {
            // Every controller has its own component type, a click target and a tooltip trigger.
            // The extra types are added after these three.
            List<Type> types = new List<Type> { typeof(T), typeof(InteractionController), typeof(TooltipTrigger) };
            types.AddRange(extra);
            GameObject prefab = StandIn.Content.MakePrefab("Encounter" + name, types.ToArray());
            T controller = prefab.GetComponent<T>();
            // _disableOnTerminate is false on every controller, so terminating never disables the
            // controller object itself.
            SetAll(controller, ("_autoTriggerOnExplore", autoTriggerOnExplore), ("_terminateOnTrigger", terminateOnTrigger), ("_disableOnTerminate", false));
            InteractionController click = prefab.GetComponent<InteractionController>();
            click.SetCategory(InteractionCategoryEnum.ENCOUNTER);
            // The click target is categorised as ENCOUNTER but starts disabled.
            click.enabled = false;
            // Registered by its prefab name, for example "EncounterTrap", so it can be found by
            // name later.
            RunContentRegistry.Register(prefab.name, prefab);
            return prefab;
        }

        // ------------------------------------------------------------------ game entities

        private static void BuildEntities()
        {
            // Items default to RESOURCE pickables with the pickup event. The arguments are entity
            // id, resource type and amount.
            Item(GameEntityId.EXAMPLE_ITEM, ResourceTypeEnum.GOLD, 1);
            Item(GameEntityId.IRON_KEY, ResourceTypeEnum.IRON_KEYS, 1);
            Item(GameEntityId.SILVER_KEY, ResourceTypeEnum.SILVER_KEYS, 1);
            Item(GameEntityId.GOLDEN_KEY, ResourceTypeEnum.GOLDEN_KEYS, 1);
            Item(GameEntityId.DUNGEON_KEY, ResourceTypeEnum.DUNGEON_KEYS, 1);
            // Gold coins go to INVENTORY with 5 each, while the example item gives 1 gold as a
            // RESOURCE.
            Item(GameEntityId.GOLD_COIN, ResourceTypeEnum.GOLD, 5, PickableTypeEnum.INVENTORY);
            Item(GameEntityId.UNREGISTERED_COIN, ResourceTypeEnum.UNREGISTERED_COINS, 1);
            Item(GameEntityId.SWORD_RUSTY, ResourceTypeEnum.WEAPONS, 1);
            // The guild's goods (the gold coins above too) go to the run bag (and the vault at the end); keys are run resources.
            Item(GameEntityId.RED_CRYSTALS, ResourceTypeEnum.RED_CRYSTALS, 1, PickableTypeEnum.INVENTORY);
            Item(GameEntityId.RED_CRYSTAL_DUST, ResourceTypeEnum.RED_CRYSTAL_DUST, 1, PickableTypeEnum.INVENTORY);
            Item(GameEntityId.GEMS, ResourceTypeEnum.GEMS, 1, PickableTypeEnum.INVENTORY);
            Item(GameEntityId.AZURE_CRYSTALS, ResourceTypeEnum.AZURE_CRYSTALS, 1, PickableTypeEnum.INVENTORY);
            Item(GameEntityId.TOME_PAGES, ResourceTypeEnum.TOME_PAGES, 2, PickableTypeEnum.INVENTORY);
            // These entities carry no resource type (NONE) and amount 1, and all go to INVENTORY.
            foreach (GameEntityId id in new[] { GameEntityId.ANIMAGIC_CORE, GameEntityId.GEM_POWDER, GameEntityId.AZURE_CRYSTAL_DUST,
                GameEntityId.COLOSSUS_CORE, GameEntityId.WAYGATE_STONE, GameEntityId.IRON_PASSE_PARTOUT, GameEntityId.SILVER_PASSE_PARTOUT,
                GameEntityId.GOLDEN_PASSE_PARTOUT, GameEntityId.PRESTIGE_XP, GameEntityId.LIFESTONE, GameEntityId.ACTION_PENDANT })
            {
                Item(id, ResourceTypeEnum.NONE, 1, PickableTypeEnum.INVENTORY);
            }

            // Chests are items that use the chest event and gain a "Cover" marker child. Their
            // amounts flow into the definitions, for example CHEST_LARGE gives 8.
            Chest(GameEntityId.CHEST_SMALL, ResourceTypeEnum.GOLD, 3);
            Chest(GameEntityId.CHEST_MEDIUM, ResourceTypeEnum.GOLD, 5);
            Chest(GameEntityId.CHEST_LARGE, ResourceTypeEnum.GOLD, 8);
            Chest(GameEntityId.CHEST_TREASURE, ResourceTypeEnum.GOLD, 12);
            Chest(GameEntityId.LOOT_BAG_SMALL, ResourceTypeEnum.GOLD, 2);
            Chest(GameEntityId.BOOKCASE_BASIC, ResourceTypeEnum.TOME_PAGES, 2);

            // A door costs one key of the given type: iron for DOOR_ONE_TILE, golden for
            // DOOR_GOLD_TILE.
            Door(GameEntityId.DOOR_ONE_TILE, ResourceTypeEnum.IRON_KEYS);
            Door(GameEntityId.DOOR_GOLD_TILE, ResourceTypeEnum.GOLDEN_KEYS);

            // Fountain of life uses amount 3 and recharges after 3 rounds. Fountain of spirit uses
            // amount 1 and recharges after 2 rounds.
            GameObject life = Fountain<EncounterInteractionHealPlayer>(GameEntityId.FOUNTAIN_OF_LIFE, 3, 3);
            GameObject spirit = Fountain<EncounterInteractionGainActionPoints>(GameEntityId.FOUNTAIN_OF_SPIRIT, 1, 2);

            // The number is each trap's damage. Large spikes deal 4, and poison spikes deal only 1
            // but also apply the Agony buff below.
            Trap(GameEntityId.TRAP_SMALL_SPIKES, 2);
            Trap(GameEntityId.TRAP_LARGE_SPIKES, 4);
            GameObject poison = Trap(GameEntityId.TRAP_POISON_SPIKES, 1);
            // The effect sits on the poison trap prefab itself, and its buff setup is built from
            // that prefab by CombatContent.Setup.
            TrapEffectApplyPlayerBuff poisonEffect = poison.AddComponent<TrapEffectApplyPlayerBuff>();
            StandIn.Content.Set(poisonEffect, "_buffToApply", CombatContent.Agony);
            StandIn.Content.Set(poisonEffect, "_buffSetupData", CombatContent.Setup(poison, 2, 1));

            Sprout(GameEntityId.SPROUT_WAYFARERS_BERRY);
            Sprout(GameEntityId.SPROUT_TOUCHY_CACTUS);

            // Exits are plain GameEntity prefabs with no item, door, interact or sprout component.
            // ControllerFor therefore gives them the exit controller.
            Entity<GameEntity>(GameEntityId.EXIT_DOOR, _exitEvent);
            Entity<GameEntity>(GameEntityId.EXIT_STAIRS_UP, _exitEvent);
        }

        private static T Entity<T>(GameEntityId id, GameObject enterEvent) where T : GameEntity
        {
            // Names and keys come from the id. For GOLD_COIN the prefab is "GoldCoin", the name
            // key is "entity_gold_coin", the description key is "entity_gold_coin_desc" and the
            // icon texture is "icon_entity_gold_coin".
            string name = Pascal(id.ToString());
            GameObject prefab = StandIn.Content.MakePrefab(name, typeof(T), typeof(GameEventReference));
            T entity = prefab.GetComponent<T>();
            string key = "entity_" + id.ToString().ToLowerInvariant();
            SetAll(entity, ("_ID", id), ("_name", key), ("_description", key + "_desc"), ("_cardIconPrefab", _cardIconPrefab),
                ("_cardIconIllustration", Art.Texture("icon_" + key)), ("_showTooltip", true));
            GameEventReference reference = prefab.GetComponent<GameEventReference>();
            // The enter event varies by entity kind, while the fail event is always the shared
            // refusal event.
            StandIn.Content.Set(reference, "_gameEventPrefabOnEnter", enterEvent);
            StandIn.Content.Set(reference, "_gameEventPrefabOnFail", _failEvent);
            // Storing the prefab here is what makes it reach BuildDefinitions. The prefab is also
            // registered by name.
            _entities[id] = prefab;
            RunContentRegistry.Register(prefab.name, prefab);
            return entity;
        }

        private static GameEntityItem Item(GameEntityId id, ResourceTypeEnum resource, int amount,
            PickableTypeEnum type = PickableTypeEnum.RESOURCE, GameObject enterEvent = null)
        {
            // A null enterEvent falls back to the pickup event. Chest passes the chest event
            // instead.
            GameEntityItem item = Entity<GameEntityItem>(id, enterEvent != null ? enterEvent : _pickupEvent);
            SetAll(item, ("_pickableTypeEnum", type), ("_resourceTypeEnum", resource), ("_amount", amount));
            return item;
        }

        private static void Chest(GameEntityId id, ResourceTypeEnum resource, int amount)
        {
            GameEntityItem chest = Item(id, resource, amount, PickableTypeEnum.RESOURCE, _chestEvent);
            RunCards.Child(chest.gameObject, "Cover", typeof(ChestCoverMarker));
        }

        private static void Door(GameEntityId id, ResourceTypeEnum key)
        {
            GameEntityDoor door = Entity<GameEntityDoor>(id, _doorEvent);
            // The cost component sits on the door entity, while the spend requirement sits on the
            // door controller. Both are needed for a door to ask for a key.
            ResourceReference cost = door.gameObject.AddComponent<ResourceReference>();
            StandIn.Content.Set(cost, "_resourceTypeToSpend", key);
            StandIn.Content.Set(cost, "_amountToSpend", 1);
            // Left and right leaf marker children are added to the door.
            RunCards.Child(door.gameObject, "LeftLeaf", typeof(LeftDoorMarker));
            RunCards.Child(door.gameObject, "RightLeaf", typeof(RightDoorMarker));
        }

        private static GameObject Fountain<T>(GameEntityId id, int amount, int rechargeRounds) where T : EncounterInteraction
        {
            GameEntityInteract fountain = Entity<GameEntityInteract>(id, _fountainEvent);
            GameObject prefab = fountain.gameObject;
            // Infinite triggers plus the recharge component make the fountain reusable: it fires
            // and then waits rechargeRounds before being ready again.
            StandIn.Content.Set(fountain, "_infiniteTriggers", true);
            // The interaction type T decides what the fountain gives, and _amount is how much of
            // it.
            StandIn.Content.Set(prefab.AddComponent<T>(), "_amount", amount);
            StandIn.Content.Set(prefab.AddComponent<EncounterRecharge>(), "_rechargeRounds", rechargeRounds);

            EncounterRechargeVisual visual = prefab.AddComponent<EncounterRechargeVisual>();
            // "Water" is the ready look and starts active. "Dry" is the recharging look and starts
            // hidden, so a new fountain shows as ready.
            GameObject recharging = RunCards.Child(prefab, "Dry");
            recharging.SetActive(false);
            StandIn.Content.Set(visual, "_readyObject", RunCards.Child(prefab, "Water"));
            StandIn.Content.Set(visual, "_rechargingObject", recharging);

            EncounterRechargeCounter counter = prefab.AddComponent<EncounterRechargeCounter>();
            // The round counter text starts as "0" and is hidden.
            TextMeshProUGUI rounds = Text(prefab, "Recharge", "0");
            rounds.gameObject.SetActive(false);
            StandIn.Content.Set(counter, "_counterText", rounds);

            GenericHighlightVisualController highlight = prefab.AddComponent<GenericHighlightVisualController>();
            StandIn.Content.Set(highlight, "_highlightObject", RunCards.Child(prefab, "Highlight"));
            return prefab;
        }

        private static GameObject Trap(GameEntityId id, int damage)
        {
            GameEntityTrap trap = Entity<GameEntityTrap>(id, _trapEvent);
            UnitStats stats = new UnitStats();
            // A trap gets a stat block with HP_BASE 1.
            stats.SetStat(StatID.HP_BASE, 1);
            // The "Spikes" child uses the creature visual controller and becomes the trap's
            // _rendererObject.
            GameObject renderer = RunCards.Child(trap.gameObject, "Spikes", typeof(GameEntityVisualControllerCreature));
            // _showDamageOnCardIcon makes the trap's damage part of its card icon.
            SetAll(trap, ("_unitStats", stats), ("_damage", damage), ("_showDamageOnCardIcon", true), ("_rendererObject", renderer));
            return trap.gameObject;
        }

        private static void Sprout(GameEntityId id)
        {
            // A sprout is a plain GameEntity with the harvest event. It is recognised later only
            // by its SproutGrowthVisual, which makes ControllerFor skip it, so sprouts get no
            // encounter definition.
            GameEntity sprout = Entity<GameEntity>(id, _harvestEvent);
            GameObject prefab = sprout.gameObject;
            SproutGrowthVisual growth = prefab.AddComponent<SproutGrowthVisual>();
            // Four stage objects, indices 0 to 3, match the _maxStage of 3 set in SproutCard. Only
            // stage 0 starts visible.
            GameObject[] stages = new GameObject[4];
            for (int stage = 0; stage < stages.Length; stage++)
            {
                stages[stage] = RunCards.Child(prefab, "Stage" + stage);
                stages[stage].SetActive(stage == 0);
            }
            // The "Withered" object starts hidden, and the growth text starts empty.
            GameObject spent = RunCards.Child(prefab, "Withered");
            spent.SetActive(false);
            SetAll(growth, ("_stageObjects", stages), ("_spentObject", spent), ("_stageText", Text(prefab, "Growth", "")));
            SproutValueNumber number = prefab.AddComponent<SproutValueNumber>();
            // The value text starts hidden and empty.
            TextMeshProUGUI value = Text(prefab, "Value", "");
            value.gameObject.SetActive(false);
            StandIn.Content.Set(number, "_valueText", value);
        }

        // ------------------------------------------------------------------ encounter definitions and packs

        private static void BuildDefinitions()
        {
            // Iterates over every entity made in BuildEntities. Entities without a controller
            // (sprouts) are skipped.
            foreach (KeyValuePair<GameEntityId, GameObject> pair in _entities)
            {
                GameObject controller = ControllerFor(pair.Value);
                if (controller == null)
                {
                    continue;
                }
                // Items pass their own amount and everything else uses 1, so a CHEST_LARGE
                // definition carries 8 and a trap definition carries 1.
                int amount = pair.Value.TryGetComponent(out GameEntityItem item) ? item.Amount : 1;
                // Definition prefabs are named "Def_" plus the entity prefab name, for example
                // "Def_TrapSmallSpikes".
                GameObject prefab = StandIn.Content.MakePrefab("Def_" + pair.Value.name, typeof(EncounterDefinition));
                EncounterDefinition definition = prefab.GetComponent<EncounterDefinition>();
                SetAll(definition, ("_encounterControllerPrefab", controller), ("_gameEntityPrefab", pair.Value), ("_amount", amount));
                _definitions[pair.Key] = definition;
            }
            // Large and poison spikes and the medium chest need at least level 2, and the large
            // chest level 3. These tweaks index _definitions directly, so each of these ids must
            // have a definition.
            StandIn.Content.Set(_definitions[GameEntityId.TRAP_LARGE_SPIKES], "_minLevel", 2);
            StandIn.Content.Set(_definitions[GameEntityId.TRAP_POISON_SPIKES], "_minLevel", 2);
            StandIn.Content.Set(_definitions[GameEntityId.CHEST_MEDIUM], "_minLevel", 2);
            StandIn.Content.Set(_definitions[GameEntityId.CHEST_LARGE], "_minLevel", 3);
            // At most one golden key and two iron keys per floor.
            StandIn.Content.Set(_definitions[GameEntityId.GOLDEN_KEY], "_maxPerFloor", 1);
            StandIn.Content.Set(_definitions[GameEntityId.IRON_KEY], "_maxPerFloor", 2);
            // The default pack holds gold coins, red crystals, tome pages and iron keys.
            DefaultPack = Pack("Default", GameEntityId.GOLD_COIN, GameEntityId.RED_CRYSTALS, GameEntityId.TOME_PAGES, GameEntityId.IRON_KEY);
        }

        private static GameObject ControllerFor(GameObject entity)
        {
            // The checks run in this order and the first match wins. Chests are GameEntityItem and
            // so get the pickable controller.
            if (entity.GetComponent<GameEntityTrap>() != null) return _trapController;
            if (entity.GetComponent<GameEntityItem>() != null) return _pickableController;
            if (entity.GetComponent<GameEntityDoor>() != null) return _doorController;
            if (entity.GetComponent<GameEntityInteract>() != null) return _interactController;
            // Sprouts return null so BuildDefinitions skips them. Their controller is instead
            // given by SproutCard when a sprout is planted.
            if (entity.GetComponent<SproutGrowthVisual>() != null) return null;
            // Anything else, meaning the exit door and the stairs, gets the exit controller.
            return _exitController;
        }

        private static EncounterDefinitionPack Pack(string name, params GameEntityId[] ids)
        {
            GameObject prefab = StandIn.Content.MakePrefab("Pack_" + name, typeof(EncounterDefinitionPack));
            EncounterDefinitionPack pack = prefab.GetComponent<EncounterDefinitionPack>();
            // Definitions keep the order of the ids. An id without a definition (a sprout, or an
            // id never built) throws KeyNotFoundException.
            StandIn.Content.Set(pack, "_encounterDefinitions", Array.ConvertAll(ids, id => _definitions[id]));
            return pack;
        }

        /// <summary>
        /// A pack of one encounter: what a fixed spawner (a creature of the combat content) always spawns.
        /// </summary>
        private static EncounterDefinitionPack CreaturePack(GameEntityId id)
        {
            // This definition is not stored in _definitions, so it can only be reached through the
            // returned pack. For CREATURE_MONSTER_GOBLIN_1 the prefabs are named
            // "Def_CreatureMonsterGoblin1" and "Pack_Def_CreatureMonsterGoblin1".
            GameObject prefab = StandIn.Content.MakePrefab("Def_" + Pascal(id.ToString()), typeof(EncounterDefinition));
            EncounterDefinition definition = prefab.GetComponent<EncounterDefinition>();
            SetAll(definition, ("_encounterControllerPrefab", CombatContent.CombatEncounterPrefab), ("_gameEntityPrefab", CombatContent.Creature(id)), ("_amount", 1));
            GameObject packPrefab = StandIn.Content.MakePrefab("Pack_" + prefab.name, typeof(EncounterDefinitionPack));
            EncounterDefinitionPack pack = packPrefab.GetComponent<EncounterDefinitionPack>();
            StandIn.Content.Set(pack, "_encounterDefinitions", new[] { definition });
            return pack;
        }

        // ------------------------------------------------------------------ tileset

        private static DungeonTileset BuildTileset()
        {
            // The tileset is a ScriptableObject instance, not a prefab.
            DungeonTileset tileset = ScriptableObject.CreateInstance<DungeonTileset>();
            tileset.name = "Tileset_Base";
            List<DungeonTileset.TilesetEntry> entries = new List<DungeonTileset.TilesetEntry>();
            // Makes one entry per TileElementEnum value. Each piece prefab is named "Tileset_"
            // plus the Pascal-case type name.
            foreach (TileElementEnum type in Enum.GetValues(typeof(TileElementEnum)))
            {
                List<Type> types = new List<Type> { typeof(DungeonTileElementType), typeof(DungeonTileElementBuilderController) };
                // Open connections also carry a side connection. One-square walls carry side and
                // internal connections plus an adjacent-wall link. Other types get only the type
                // tag and the builder.
                if (type == TileElementEnum.OPEN_CONNECTION)
                {
                    types.Add(typeof(DungeonTileSideConnection));
                }
                else if (type == TileElementEnum.WALL_ONE_SQUARE)
                {
                    types.AddRange(new[] { typeof(DungeonTileSideConnection), typeof(DungeonTileInternalConnection), typeof(AssociatedAdjacentWall) });
                }
                GameObject piece = StandIn.Content.MakePrefab("Tileset_" + Pascal(type.ToString()), types.ToArray());
                StandIn.Content.Set(piece.GetComponent<DungeonTileElementType>(), "_type", type);
                // Two models of the piece, hidden until the builder shows one.
                GameObject[] variants = { RunCards.Child(piece, "Model1"), RunCards.Child(piece, "Model2") };
                Array.ForEach(variants, variant => variant.SetActive(false));
                StandIn.Content.Set(piece.GetComponent<DungeonTileElementBuilderController>(), "_variants", variants);
                // Each entry pairs the element type with its piece prefab. The list is then set as
                // the tileset's entries.
                entries.Add(new DungeonTileset.TilesetEntry { Type = type, Prefab = piece });
            }
            StandIn.Content.Set(tileset, "_entries", entries);
            return tileset;
        }

        // ------------------------------------------------------------------ tiles and tile cards

        /// <summary>
        /// One room of a tile: its quadrants and its open side slots; the other slots of its quadrants are walls.
        /// </summary>
        private sealed class RoomSpec
        {
            /// <summary>
            /// Becomes the room object's name. The Crossing tile looks its spawner up by this name.
            /// </summary>
            public string Name;
            public Quadrant[] Quadrants;
            /// <summary>
            /// A bitmask of open side slots. A slot counts only if it belongs to one of the room's
            /// quadrants, and every other slot of those quadrants is built as a wall.
            /// </summary>
            public TileConnectionsEnum Open;
            /// <summary>
            /// With no pack the room gets no spawner, as in the start room.
            /// </summary>
            public EncounterDefinitionPack Pack;
            /// <summary>
            /// Chooses a random spawner instead of a fixed one. Room leaves it false, and only the
            /// Crossing tile sets it afterwards.
            /// </summary>
            public bool RandomSpawner;
            public bool SproutSpot;
        }

        private static RoomSpec Room(string name, TileConnectionsEnum open, EncounterDefinitionPack pack, bool sproutSpot, params Quadrant[] quadrants)
        {
            // Passing no quadrants means the room fills all four.
            return new RoomSpec { Name = name, Quadrants = quadrants.Length == 0 ? new[] { Quadrant.NW, Quadrant.NE, Quadrant.SE, Quadrant.SW } : quadrants, Open = open, Pack = pack, SproutSpot = sproutSpot };
        }

        private static void BuildTilesAndCards()
        {
            // Packs shared by the card tiles. Each call makes a new pack prefab.
            EncounterDefinitionPack loot = Pack("Loot", GameEntityId.GOLD_COIN, GameEntityId.RED_CRYSTALS, GameEntityId.IRON_KEY, GameEntityId.TOME_PAGES);
            EncounterDefinitionPack key = Pack("Key", GameEntityId.IRON_KEY);
            EncounterDefinitionPack gold = Pack("Gold", GameEntityId.GOLD_COIN);
            EncounterDefinitionPack traps = Pack("Trap", GameEntityId.TRAP_SMALL_SPIKES, GameEntityId.TRAP_LARGE_SPIKES, GameEntityId.TRAP_POISON_SPIKES);
            EncounterDefinitionPack chests = Pack("Chest", GameEntityId.CHEST_SMALL);
            EncounterDefinitionPack life = Pack("FountainOfLife", GameEntityId.FOUNTAIN_OF_LIFE);
            EncounterDefinitionPack spirit = Pack("FountainOfSpirit", GameEntityId.FOUNTAIN_OF_SPIRIT);
            EncounterDefinitionPack doors = Pack("Door", GameEntityId.DOOR_ONE_TILE);

            // The start and exit tiles get no card and are used only by the sources. The start
            // opens north, east and west, and both exits open only south.
            _startTile = Tile("Start", Room("Hall", N | E | W, null, false));
            _exitDoorTile = Tile("ExitDoor", Room("Exit", S, Pack("ExitDoor", GameEntityId.EXIT_DOOR), false));
            _exitStairsTile = Tile("ExitStairs", Room("Stairs", S, Pack("ExitStairs", GameEntityId.EXIT_STAIRS_UP), false));

            // Each TileCard adds two cards of the tile to the deck.
            TileCard(Tile("Corridor", Room("Corridor", N | S, key, true)));
            TileCard(Tile("Corner", Room("Corner", S | E, traps, false)));
            RoomSpec randomLoot = Room("Crossing", N | E | S | W, loot, true);
            randomLoot.RandomSpawner = true;
            GameObject crossing = Tile("Crossing", randomLoot);
            // Level-scaled presence: the loot shows 60% of the time at level 1 (+20% a level), the bones 50% (+25% a level).
            GameObject lootSpawner = crossing.transform.Find("Crossing/Spawner").gameObject;
            SetAll(lootSpawner.AddComponent<Chance>(), ("_chance", 60), ("_chancePerLevel", 20f));
            // The bones are added to the tile after Tile has registered it. This still works
            // because it is the same prefab object.
            GameObject bones = RunCards.Child(crossing.transform.Find("Crossing").gameObject, "Bones", typeof(ChancePresence));
            SetAll(bones.GetComponent<ChancePresence>(), ("_chance", 50), ("_chancePerLevel", 25f));
            Text(bones, "Decor", "bones");
            TileCard(crossing);
            TileCard(Tile("Treasury", Room("Treasury", S | W, chests, false)));
            TileCard(Tile("Spring", Room("Spring", S | N, life, true)));
            TileCard(Tile("Shrine", Room("Shrine", S | E | W, spirit, false)));
            // Only N1 on the north side is open, and a fixed door spawner is placed on that same
            // slot.
            GameObject gate = Tile("Gate", Room("Gate", TileConnectionsEnum.N1 | S, gold, false));
            AddDoorSpawner(gate, TileConnectionsEnum.N1, doors);
            TileCard(gate);
            // Two rooms make one tile. West takes NW and SW and opens west plus S2, the south slot
            // of SW. East takes NE and SE and opens east plus S1. Having exactly two rooms is what
            // gives the tile an internal wall.
            TileCard(Tile("Halls", Room("West", W | TileConnectionsEnum.S2, gold, true, Quadrant.NW, Quadrant.SW),
                Room("East", E | TileConnectionsEnum.S1, traps, true, Quadrant.NE, Quadrant.SE)));
            // The lair's fixed spawner always spawns the goblin through the combat encounter
            // controller.
            TileCard(Tile("Lair", Room("Lair", S | N, CreaturePack(GameEntityId.CREATURE_MONSTER_GOBLIN_1), false)));
        }

        private static GameObject _startTile;
        private static GameObject _exitDoorTile;
        private static GameObject _exitStairsTile;

        private static void TileCard(GameObject tile)
        {
            // The card name drops the "Tile_" prefix that Tile always adds, for example
            // Tile_Corner gives TileCard_Corner.
            DungeonTileCardDefinition card = RunCards.MakeTileCard("TileCard_" + tile.name.Substring("Tile_".Length), tile);
            // Two of each tile to one of each spell, so the dungeon hand seldom fills with spells alone.
            _deck.Add(card);
            _deck.Add(card);
        }

        /// <summary>
        /// The tile spans -1 to 1 on x and z, with north at +z and east at +x. Each centre is the
        /// middle of one quarter.
        /// </summary>
        private static readonly Dictionary<Quadrant, Vector3> _quadrantCentres = new Dictionary<Quadrant, Vector3>
        {
            { Quadrant.NW, new Vector3(-0.5f, 0, 0.5f) }, { Quadrant.NE, new Vector3(0.5f, 0, 0.5f) },
            { Quadrant.SE, new Vector3(0.5f, 0, -0.5f) }, { Quadrant.SW, new Vector3(-0.5f, 0, -0.5f) },
        };

        /// <summary>
        /// Each quadrant owns the two side slots that touch it. For example, NW owns N1 (the west
        /// half of the north side) and O2 (the north half of the west side).
        /// </summary>
        private static readonly Dictionary<Quadrant, TileConnectionsEnum[]> _quadrantSlots = new Dictionary<Quadrant, TileConnectionsEnum[]>
        {
            { Quadrant.NW, new[] { TileConnectionsEnum.N1, TileConnectionsEnum.O2 } },
            { Quadrant.NE, new[] { TileConnectionsEnum.N2, TileConnectionsEnum.E1 } },
            { Quadrant.SE, new[] { TileConnectionsEnum.E2, TileConnectionsEnum.S1 } },
            { Quadrant.SW, new[] { TileConnectionsEnum.S2, TileConnectionsEnum.O1 } },
        };

        /// <summary>
        /// Each slot sits at the middle of its half of the tile's edge. For example, N1 is at x
        /// -0.5 on the north edge z 1. AddDoorSpawner matches side pieces by these positions.
        /// </summary>
        private static readonly Dictionary<TileConnectionsEnum, Vector3> _slotPositions = new Dictionary<TileConnectionsEnum, Vector3>
        {
            { TileConnectionsEnum.N1, new Vector3(-0.5f, 0, 1) }, { TileConnectionsEnum.N2, new Vector3(0.5f, 0, 1) },
            { TileConnectionsEnum.E1, new Vector3(1, 0, 0.5f) }, { TileConnectionsEnum.E2, new Vector3(1, 0, -0.5f) },
            { TileConnectionsEnum.S1, new Vector3(0.5f, 0, -1) }, { TileConnectionsEnum.S2, new Vector3(-0.5f, 0, -1) },
            { TileConnectionsEnum.O1, new Vector3(-1, 0, -0.5f) }, { TileConnectionsEnum.O2, new Vector3(-1, 0, 0.5f) },
        };

        /// <summary>
        /// A tile prefab: each room with its floor, its side pieces (openings hidden, walls standing), an encounter
        /// spawner and maybe a sprout spot; two rooms are parted by an internal wall a hammer can break.
        /// </summary>
        private static GameObject Tile(string name, params RoomSpec[] rooms)
        {
            // The room list is stored only for the internal wall below.
            GameObject tile = StandIn.Content.MakePrefab("Tile_" + name, typeof(DungeonTileController), typeof(SideConnectionProcessMask));
            List<DungeonTileRoom> built = new List<DungeonTileRoom>();
            foreach (RoomSpec spec in rooms)
            {
                GameObject roomObject = RunCards.Child(tile, spec.Name, typeof(DungeonTileRoom));
                GameObject render = RunCards.Child(roomObject, "Render");
                // Must be set before the two-room step, which reads built[0].RenderObject.
                StandIn.Content.Set(roomObject.GetComponent<DungeonTileRoom>(), "_renderObject", render);
                Vector3 centre = Vector3.zero;
                foreach (Quadrant quadrant in spec.Quadrants)
                {
                    // The centre is the mean of the room's quadrant centres. For the West room (NW
                    // and SW) that is (-0.5,0,0.5)/2 + (-0.5,0,-0.5)/2 = (-0.5,0,0), and for a
                    // full room it is zero.
                    centre += _quadrantCentres[quadrant] / spec.Quadrants.Length;
                    Piece(render, "Floor" + quadrant, TileElementEnum.FLOOR, _quadrantCentres[quadrant]);
                    foreach (TileConnectionsEnum slot in _quadrantSlots[quadrant])
                    {
                        // A slot is open when its bit is in the room's Open mask. For example,
                        // Corner (S | E) opens S1, S2, E1 and E2 and walls N1, N2, O1 and O2.
                        bool open = (spec.Open & slot) != 0;
                        GameObject piece = Piece(render, (open ? "Opening" : "Wall") + slot, open ? TileElementEnum.OPEN_CONNECTION : TileElementEnum.WALL_ONE_SQUARE, _slotPositions[slot]);
                        piece.AddComponent<DungeonTileSideConnection>();
                        // Every slot gets a side connection, but only walls start active. Opening
                        // pieces exist but are hidden.
                        piece.SetActive(!open);
                    }
                }
                if (spec.Pack != null)
                {
                    Type spawnerType = spec.RandomSpawner ? typeof(EncounterSpawnerRandom) : typeof(EncounterSpawnerFixed);
                    GameObject spawner = RunCards.Child(roomObject, "Spawner", spawnerType);
                    // The encounter spawner sits at the room's centre.
                    spawner.transform.localPosition = centre;
                    StandIn.Content.Set(spawner.GetComponent<EncounterSpawner>(), "_encounterDefinitionPack", spec.Pack);
                }
                if (spec.SproutSpot)
                {
                    // The sprout spot is offset 0.25 toward the north-east from the centre, so it
                    // does not overlap the spawner.
                    AddSproutSpot(roomObject, centre + new Vector3(0.25f, 0, 0.25f));
                }
                built.Add(roomObject.GetComponent<DungeonTileRoom>());
            }
            // Only a tile with exactly two rooms gets the internal wall and the hidden passage.
            // The wall sits at the tile centre under the first room's render and links both rooms.
            if (built.Count == 2)
            {
                GameObject passage = RunCards.Child(tile, "Passage");
                passage.SetActive(false);
                GameObject wall = Piece(built[0].RenderObject, "InternalWall", TileElementEnum.WALL_ONE_SQUARE, Vector3.zero);
                DungeonTileInternalConnection connection = wall.AddComponent<DungeonTileInternalConnection>();
                SetAll(connection, ("_isInternalConnection", true), ("_rooms", built.ToArray()), ("_roomConnection", passage.transform));
            }
            // Tiles are registered by name, for example "Tile_Crossing".
            RunContentRegistry.Register(tile.name, tile);
            return tile;
        }

        private static GameObject Piece(GameObject parent, string name, TileElementEnum type, Vector3 position)
        {
            // Sets the element type and local position on a plain child.
            GameObject piece = RunCards.Child(parent, name, typeof(DungeonTileElementType));
            piece.transform.localPosition = position;
            StandIn.Content.Set(piece.GetComponent<DungeonTileElementType>(), "_type", type);
            return piece;
        }

        private static void AddSproutSpot(GameObject room, Vector3 position)
        {
            GameObject spot = RunCards.Child(room, "SproutSpot", typeof(SproutSpot));
            spot.transform.localPosition = position;
            GameObject selector = RunCards.Child(spot, "Selector");
            // The selector starts hidden and its label text is empty.
            selector.SetActive(false);
            SproutSpot sproutSpot = spot.GetComponent<SproutSpot>();
            SetAll(sproutSpot, ("_selector", selector), ("_selectorText", Text(selector, "Label", "")));
        }

        /// <summary>
        /// A door spawner on a side slot: the tile is built with a closed door there.
        /// </summary>
        private static void AddDoorSpawner(GameObject tile, TileConnectionsEnum slot, EncounterDefinitionPack pack)
        {
            DungeonTileRoom room = null;
            // Scans every room, including inactive children, for a side piece at the slot's exact
            // position. Later matches replace earlier ones. If none matches, room stays null and
            // the next line throws.
            foreach (DungeonTileRoom candidate in tile.GetComponentsInChildren<DungeonTileRoom>(true))
            {
                foreach (DungeonTileSideConnection piece in candidate.GetComponentsInChildren<DungeonTileSideConnection>(true))
                {
                    if (piece.transform.localPosition == _slotPositions[slot])
                    {
                        room = candidate;
                    }
                }
            }
            GameObject spawner = RunCards.Child(room.gameObject, "DoorSpawner" + slot, typeof(EncounterSpawnerFixed));
            // The door spawner sits on the slot itself, not at the room centre.
            spawner.transform.localPosition = _slotPositions[slot];
            StandIn.Content.Set(spawner.GetComponent<EncounterSpawner>(), "_encounterDefinitionPack", pack);
            // This replaces the tile's door spawner array with just this spawner, so a second call
            // on the same tile would drop the first one.
            StandIn.Content.Set(tile.GetComponent<DungeonTileController>(), "_doorSpawners", new EncounterSpawner[] { spawner.GetComponent<EncounterSpawner>() });
        }

        // ------------------------------------------------------------------ dungeon spell cards

        private static void BuildSpellCards()
        {
            // The summon-door card carries its own fixed spawner with a door pack. The interaction
            // is wired to that spawner, so the door it summons comes from the card itself.
            DungeonSpellCardDefinition summonDoor = Spell<DungeonTileInteractionSummonDoor>(CardId.SUMMON_DOOR, typeof(EncounterSpawnerFixed));
            StandIn.Content.Set(summonDoor.GetComponent<EncounterSpawner>(), "_encounterDefinitionPack", Pack("SummonedDoor", GameEntityId.DOOR_ONE_TILE));
            StandIn.Content.Set(summonDoor.GetComponent<DungeonTileInteractionSummonDoor>(), "_doorEncounterSpawner", summonDoor.GetComponent<EncounterSpawnerFixed>());

            // Wall hammer and trap-in-a-bottle need no extra components beyond what Spell adds.
            Spell<DungeonTileInteractionWallHammer>(CardId.WALL_HAMMER);
            Spell<DungeonTileInteractionDisarmTrapToTarot>(CardId.TRAP_IN_A_BOTTLE);

            // Wayfarer's berry heals on harvest, and touchy cactus deals damage every round.
            SproutCard<SproutEffectHealPlayer>(CardId.WAYFARERS_BERRY, GameEntityId.SPROUT_WAYFARERS_BERRY, SproutFiringMode.ON_HARVEST);
            SproutCard<SproutEffectDamage>(CardId.TOUCHY_CACTUS, GameEntityId.SPROUT_TOUCHY_CACTUS, SproutFiringMode.EVERY_ROUND);
        }

        /// <summary>
        /// A dungeon spell card whose spell hands the tile to the interaction (consumed once the interaction completes).
        /// </summary>
        private static DungeonSpellCardDefinition Spell<TInteraction>(CardId id, params Type[] extra) where TInteraction : DungeonTileInteraction
        {
            List<Type> effects = new List<Type> { typeof(DungeonSpellTileInteraction), typeof(TInteraction) };
            effects.AddRange(extra);
            // The card is made with HeroId.COMMON, and the spell and interaction components first,
            // then any extra types.
            DungeonSpellCardDefinition card = RunCards.Make<DungeonSpellCardDefinition>(id, HeroId.COMMON, 1, effects.ToArray());
            // _consumeOnPlay is false on every dungeon spell card.
            StandIn.Content.Set(card, "_consumeOnPlay", false);
            // The spell is linked to the interaction on the same card, which is what the spell
            // hands the tile to.
            StandIn.Content.Set(card.GetComponent<DungeonSpellTileInteraction>(), "_dungeonTileInteraction", card.GetComponent<TInteraction>());
            StandIn.Content.Set(card.GetComponent<TInteraction>(), "_gameEventPrefab", _spellEvent);
            // Each spell is added to the deck once, against two of each tile.
            _deck.Add(card);
            return card;
        }

        private static void SproutCard<TEffect>(CardId id, GameEntityId sprout, SproutFiringMode mode) where TEffect : SproutEffect
        {
            // A sprout card is a spell with the plant interaction, plus the effect type on the
            // same card.
            DungeonSpellCardDefinition card = Spell<DungeonTileInteractionPlantSprout>(id, typeof(TEffect));
            DungeonTileInteractionPlantSprout plant = card.GetComponent<DungeonTileInteractionPlantSprout>();
            // Planting uses the sprout controller and the prefab stored in _entities.
            // BuildEntities must therefore run first, or this lookup throws.
            SetAll(plant, ("_sproutEncounterControllerPrefab", _sproutController), ("_sproutEntityPrefab", _entities[sprout]), ("_maxStage", 3),
                ("_plantCue", Cue("plant")));
            TEffect effect = card.GetComponent<TEffect>();
            // The trigger cue name comes from the firing mode, giving "sprout_on_harvest" or
            // "sprout_every_round".
            SetAll(effect, ("_firingMode", mode), ("_triggerCue", Cue("sprout_" + mode.ToString().ToLowerInvariant())));
        }

        // ------------------------------------------------------------------ dungeon sources

        private static DungeonSource MakeSource(GameModeEnum mode)
        {
            // The combat content's board spells (damage on a tile, buff and jam in the 3x3 block) are dealt here too.
            CombatCards.Register();
            // A fresh copy of the shared deck for each mode, so extra cards go only into this
            // source's list.
            List<CardDefinition> deck = new List<CardDefinition>(_deck);
            foreach (CardId id in new[] { CardId.LIGHTNING, CardId.HEX, CardId.MEDDLING_TANGLE })
            {
                // Loads each card from Resources under "Cards/" plus the enum name, for example
                // "Cards/LIGHTNING". This relies on CombatCards.Register above.
                deck.Add(Resources.Load<CardDefinition>("Cards/" + id));
            }
            DungeonSource source = ScriptableObject.CreateInstance<DungeonSource>();
            source.name = "Dungeon_" + mode;
            // A 5 by 5 grid with the start tile at (2,0) and the exit at (2,4), on the same column
            // at opposite edges. FLOORS ends on the stairs tile, and SINGLE and INFINITE end on
            // the exit door.
            SetAll(source, ("_gameMode", mode), ("_sizeX", 5), ("_sizeY", 5), ("_tileset", _tileset), ("_startTilePrefab", _startTile),
                ("_startX", 2), ("_startY", 0), ("_exitTilePrefab", mode == GameModeEnum.FLOORS ? _exitStairsTile : _exitDoorTile),
                ("_exitX", 2), ("_exitY", 4), ("_dungeonDeck", deck));
            return source;
        }

        // ------------------------------------------------------------------ small helpers

        private static TextMeshProUGUI Text(GameObject parent, string name, string text)
        {
            // Adds a child holding a TextMeshProUGUI and sets its starting text.
            TextMeshProUGUI label = RunCards.Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        private static void SetAll(object target, params (string Field, object Value)[] values)
        {
            // Fields are set in the order given, through StandIn.Content.Set.
            foreach ((string field, object value) in values)
            {
                StandIn.Content.Set(target, field, value);
            }
        }

        /// <summary>TRAP_SMALL_SPIKES -> TrapSmallSpikes.</summary>
        private static string Pascal(string id)
        {
            StringBuilder builder = new StringBuilder();
            // Splits on underscores, skipping empty parts, so "A__B" gives "AB". Digits are kept
            // as they are, so CREATURE_MONSTER_GOBLIN_1 gives "CreatureMonsterGoblin1".
            foreach (string part in id.Split('_'))
            {
                if (part.Length > 0)
                {
                    builder.Append(char.ToUpperInvariant(part[0])).Append(part.Substring(1).ToLowerInvariant());
                }
            }
            return builder.ToString();
        }
    }
}
