/*
 * Builds the combat prefabs once, in code. Build makes the shared floating number, the hit, heal
 * and death events, the passive activation sequence and one buff prefab per buff with its HUD
 * widget. The creatures and the combat encounter come later, in BuildCreatures, on first access to
 * CombatEncounterPrefab or Creature. Game events are chains of inactive state children, linked one
 * after another by EventPrefab and State. Buff, creature and encounter prefabs are registered in
 * RunContentRegistry under their object names. Inside Build, order matters: Number must exist
 * before any spawner or buff refers to it, and the duration effect must exist before the buffs
 * that show it.
 */
using System;
using System.Collections.Generic;
using Buffs;
using Buffs.BuffBehaviours;
using Buffs.BuffEffects;
using Cards.Passives;
using Encounters;
using GameEntities;
using Interaction;
using Stats;
using Visual.GameEntities;
using DamageNumbersPro;
using Enums;
using Game.Save;
using GameEvents;
using GameEvents.EventStates;
using TMPro;
using UI.Buffs;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Visual;
using Visual.DamageNumbers;

namespace Start.Data
{
    /// <summary>
    /// The combat prefabs: one buff prefab per buff (with its visual data and HUD widget), the spells' game events,
    /// the passive activation sequence and the floating number.
    /// </summary>
    public static class CombatContent
    {
        /// <summary>
        /// Set before building, so a repeated or reentrant call returns at once.
        /// </summary>
        private static bool _built;
        /// <summary>
        /// Filled only by BuildCreatures. Creature(id) throws KeyNotFoundException for an id with
        /// no entry.
        /// </summary>
        private static readonly Dictionary<GameEntityId, GameObject> _creatures = new Dictionary<GameEntityId, GameObject>();
        /// <summary>
        /// Also the marker that the creatures exist: BuildCreatures returns early once this is set.
        /// </summary>
        private static GameObject _combatEncounterPrefab;
        /// <summary>A creature's death.</summary>
        private static GameObject _deathEvent;

        public static DamageNumber Number { get; private set; }
        /// <summary>A short event at the target or the dragged card.</summary>
        public static GameObject HitEvent { get; private set; }
        /// <summary>The healing cards' event: its own number spawner shows the +x.</summary>
        public static GameObject HealEvent { get; private set; }
        /// <summary>Queue, raise the passive, raise the paid cards, burn, strike, hand entering cards back.</summary>
        public static GameObject ActivationSequence { get; private set; }

        public static BuffBehaviourFear Fear { get; private set; }
        public static BuffBehaviourEntangle Entangle { get; private set; }
        public static BuffBehaviourMirrorAffliction MirrorAffliction { get; private set; }
        public static BuffBehaviourDamageOverTime Agony { get; private set; }
        public static BuffBehaviourHex Hex { get; private set; }
        public static BuffBehaviourJam Jam { get; private set; }
        public static BuffBehaviourHealingOverTime HealingOverTime { get; private set; }
        public static BuffBehaviourNatureshield NatureShield { get; private set; }
        public static BuffBehaviourWildForm WildForm { get; private set; }
        public static BuffBehaviourEffectController DeathPromise { get; private set; }
        public static BuffBehaviourEffectController SoulCollector { get; private set; }

        /// <summary>
        /// The combat encounter: it blocks exploration and passage while its creature lives, opens the combat panel
        /// when met, and carries the creature's buffs.
        /// </summary>
        public static GameObject CombatEncounterPrefab
        {
            get
            {
                // Reading this property is enough to build every creature on first access.
                BuildCreatures();
                return _combatEncounterPrefab;
            }
        }

        /// <summary>A creature's entity prefab (GameEntityId CREATURE_MONSTER_*).</summary>
        public static GameObject Creature(GameEntityId id)
        {
            // Builds the encounter and all creatures on the first lookup, then only reads the
            // dictionary.
            BuildCreatures();
            return _creatures[id];
        }

        public static void Build()
        {
            if (_built)
            {
                return;
            }
            _built = true;

            // Made first, because the heal spawner, creatures, buff visuals and widgets all point
            // at it.
            Number = StandIn.Content.MakePrefab("DamageNumber", typeof(DamageNumber)).GetComponent<DamageNumber>();
            // Both events are a single Play state lasting 0.3 s.
            HitEvent = EventPrefab("Hit", 0.3f);
            HealEvent = EventPrefab("Healing", 0.3f);
            // Only the heal event gets a number spawner; the hit event has none.
            GameObject healNumbers = RunCards.Child(HealEvent, "Numbers", typeof(DamageNumberSpawner));
            StandIn.Content.Set(healNumbers.GetComponent<DamageNumberSpawner>(), "_damageNumberPrefab", Number);
            // Built before any creature, since each creature's defeat reference points at it.
            _deathEvent = BuildDeathEvent();
            ActivationSequence = BuildActivationSequence();

            // A single state of 3600 s against 0.3 s for the other events. It is given as target
            // effect only to Fear and Entangle; every other buff passes null.
            GameObject durationEffect = EventPrefab("BuffDuration", 3600f, typeof(BuffVisualDuration));
            StandIn.Content.Set(durationEffect.GetComponent<BuffVisualDuration>(), "_durationText",
                RunCards.Child(durationEffect, "Turns", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());

            Fear = Buff<BuffBehaviourFear>("fear", BuffPropertiesEnum.NEGATIVE, durationEffect);
            Entangle = Buff<BuffBehaviourEntangle>("entangle", BuffPropertiesEnum.NEGATIVE, durationEffect);
            // Properties combine as flags. NEGATIVE | AFFLICTION makes this buff, Agony and
            // Death's promise kin of the AFFLICTION cards.
            MirrorAffliction = Buff<BuffBehaviourMirrorAffliction>("mirror_affliction", BuffPropertiesEnum.NEGATIVE | BuffPropertiesEnum.AFFLICTION, null);
            Agony = Buff<BuffBehaviourDamageOverTime>("agony", BuffPropertiesEnum.NEGATIVE | BuffPropertiesEnum.AFFLICTION, null);
            // Agony is the only buff with a damage type set here. Its turns and amount come from
            // the card's setup.
            StandIn.Content.Set(Agony, "_damageType", DamageTypeEnum.SOUL);
            Hex = Buff<BuffBehaviourHex>("hex", BuffPropertiesEnum.NEGATIVE, null);
            Jam = Buff<BuffBehaviourJam>("jam", BuffPropertiesEnum.NEGATIVE | BuffPropertiesEnum.AFFECTS_NON_LIVINGS, null);
            HealingOverTime = Buff<BuffBehaviourHealingOverTime>("healing_over_time", BuffPropertiesEnum.NONE, null);
            NatureShield = Buff<BuffBehaviourNatureshield>("nature_shield", BuffPropertiesEnum.NONE, null);
            WildForm = Buff<BuffBehaviourWildForm>("wild_form", BuffPropertiesEnum.NONE, null);

            // Extra types become effect components on the buff prefab, beside the behaviour and
            // visual data.
            DeathPromise = Buff<BuffBehaviourEffectController>("death_promise", BuffPropertiesEnum.NEGATIVE, null,
                typeof(BuffEffectChargeOnEnemyDeath), typeof(BuffEffectDealDamageOnCharge));
            BuffEffectDealDamageOnCharge deathDamage = DeathPromise.GetComponent<BuffEffectDealDamageOnCharge>();
            StandIn.Content.Set(deathDamage, "_damageType", DamageTypeEnum.SOUL);
            StandIn.Content.Set(deathDamage, "_damageAmount", 3);
            // The buff ends once its 3 SOUL damage is dealt.
            StandIn.Content.Set(deathDamage, "_expireOnDamageDealt", true);

            SoulCollector = Buff<BuffBehaviourEffectController>("soul_collector", BuffPropertiesEnum.NONE, null,
                typeof(BuffEffectChargeOnEnemyDeath), typeof(BuffEffectTarotToDeckOnCharge));
            // Only defeated enemies add a charge. The tarot is ANIMULA by id, the card CombatCards
            // registers.
            StandIn.Content.Set(SoulCollector.GetComponent<BuffEffectChargeOnEnemyDeath>(), "_defeatedOnly", true);
            StandIn.Content.Set(SoulCollector.GetComponent<BuffEffectTarotToDeckOnCharge>(), "_tarot", CardId.ANIMULA);
        }

        /// <summary>
        /// Made on first use, after the dungeon content's card icon exists.
        /// </summary>
        private static void BuildCreatures()
        {
            // Keyed on the encounter prefab rather than on a bool.
            if (_combatEncounterPrefab != null)
            {
                return;
            }
            // Returns at once if Build already ran. It is called here so that HitEvent, Number and
            // _deathEvent exist before the creatures point at them.
            Build();
            _combatEncounterPrefab = StandIn.Content.MakePrefab("EncounterCombat", typeof(EncounterControllerCombat),
                typeof(InteractionController), typeof(BuffManager), typeof(EncounterCombatBuffTargetAdapter), typeof(TooltipTrigger));
            EncounterControllerCombat controller = _combatEncounterPrefab.GetComponent<EncounterControllerCombat>();
            StandIn.Content.Set(controller, "_terminateOnTrigger", false);
            StandIn.Content.Set(controller, "_blocksExploration", true);
            StandIn.Content.Set(controller, "_blocksPassage", true);
            InteractionController click = _combatEncounterPrefab.GetComponent<InteractionController>();
            click.SetCategory(InteractionCategoryEnum.ENCOUNTER);
            // Category set but the controller starts disabled on the prefab.
            click.enabled = false;
            RunContentRegistry.Register(_combatEncounterPrefab.name, _combatEncounterPrefab);

            // The numbers after the name are level, HP, attack, armor and boss: StoneGolem is
            // level 3 with 12 HP, 2 attack and 2 armor.
            Creature(GameEntityId.CREATURE_MONSTER_TEST, "TrainingDummy", 1, 3, 1, 0, false);
            Creature(GameEntityId.CREATURE_MONSTER_GOBLIN_1, "Goblin", 1, 6, 1, 0, false);
            Creature(GameEntityId.CREATURE_MONSTER_ASSASSIN_2, "Assassin", 2, 8, 2, 0, false);
            Creature(GameEntityId.CREATURE_MONSTER_STONE_GOLEM_3, "StoneGolem", 3, 12, 2, 2, false);
            Creature(GameEntityId.CREATURE_MONSTER_LIZARDMAN_4, "Lizardman", 4, 14, 3, 1, false);
            Creature(GameEntityId.CREATURE_MONSTER_TOWER_GOLEM_5, "TowerGolem", 5, 20, 3, 3, true);
        }

        private static void Creature(GameEntityId id, string name, int level, int hp, int attack, int armor, bool boss)
        {
            // CREATURE_MONSTER_GOBLIN_1 gives entity_creature_monster_goblin_1, from which the
            // name, description and icon keys are formed. ToLowerInvariant keeps the key the same
            // in every culture.
            string key = "entity_" + id.ToString().ToLowerInvariant();
            GameObject prefab = StandIn.Content.MakePrefab(name, typeof(GameEntityCreature),
                typeof(GameEventReference));
            GameEntityCreature creature = prefab.GetComponent<GameEntityCreature>();
            // Only base HP, attack and maximum armor are set on the stats.
            UnitStats stats = new UnitStats();
            stats.SetStat(StatID.HP_BASE, hp);
            stats.SetStat(StatID.ATTACK, attack);
            stats.SetStat(StatID.ARMOR_MAX, armor);
            GameObject numbers = RunCards.Child(prefab, "Health", typeof(DamageNumberSpawner));
            StandIn.Content.Set(numbers.GetComponent<DamageNumberSpawner>(), "_damageNumberPrefab", Number);
            GameObject body = RunCards.Child(prefab, "Body", typeof(GameEntityVisualControllerCreature));
            StandIn.Content.Set(creature, "_ID", id);
            StandIn.Content.Set(creature, "_name", key);
            StandIn.Content.Set(creature, "_description", key + "_desc");
            StandIn.Content.Set(creature, "_rendererObject", body);
            // Reads DungeonContent.CardIconPrefab, which is why this runs in BuildCreatures and
            // not in Build.
            StandIn.Content.Set(creature, "_cardIconPrefab", DungeonContent.CardIconPrefab);
            StandIn.Content.Set(creature, "_cardIconIllustration", Art.Texture("icon_" + key));
            StandIn.Content.Set(creature, "_infiniteTriggers", true);
            StandIn.Content.Set(creature, "_level", level);
            StandIn.Content.Set(creature, "_unitStats", stats);
            StandIn.Content.Set(creature, "_healthNumberSpawner", numbers.GetComponent<DamageNumberSpawner>());
            StandIn.Content.Set(creature, "_isBoss", boss);
            GameEventReference reference = prefab.GetComponent<GameEventReference>();
            // Entering plays the hit event, failing plays the dungeon's fail event, and defeat
            // plays the death event.
            StandIn.Content.Set(reference, "_gameEventPrefabOnEnter", HitEvent);
            StandIn.Content.Set(reference, "_gameEventPrefabOnFail", DungeonContent.FailEvent);
            StandIn.Content.Set(reference, "_gameEventPrefabOnDefeat", _deathEvent);
            _creatures[id] = prefab;
            RunContentRegistry.Register(prefab.name, prefab);
        }

        /// <summary>
        /// A buff's setup values, as a component on the card definition that applies it.
        /// </summary>
        public static BuffSetupData Setup(GameObject definition, int duration, int amount)
        {
            // Adds a new component on each call, so one card object can carry several setups. Each
            // caller points its spell at the one returned.
            BuffSetupData setup = definition.AddComponent<BuffSetupData>();
            StandIn.Content.Set(setup, "_duration", duration);
            StandIn.Content.Set(setup, "_primaryAmount", amount);
            return setup;
        }

        /// <summary>
        /// A game event prefab: a controller whose one state lasts the given seconds, then the event ends.
        /// </summary>
        private static GameObject EventPrefab(string name, float seconds, params Type[] components)
        {
            // Controller and LifeTime first, then any extra types, such as BuffVisualDuration for
            // the duration effect.
            List<Type> types = new List<Type> { typeof(GameEventController), typeof(LifeTime) };
            types.AddRange(components);
            GameObject root = StandIn.Content.MakePrefab("GameEvent_" + name, types.ToArray());
            // Passing null makes this one state the starting state, and no next state follows it.
            State<GameEventState>(root, "Play", seconds, null);
            return root;
        }

        /// <summary>
        /// An inactive state child; the first one starts the event, each later one follows the previous.
        /// </summary>
        private static T State<T>(GameObject root, string name, float seconds, GameEventState previous) where T : GameEventState
        {
            GameObject child = RunCards.Child(root, name, typeof(T));
            child.SetActive(false);
            T state = child.GetComponent<T>();
            StandIn.Content.Set(state, "_duration", seconds);
            // A null previous makes the state the controller's start, so the first state of a root
            // must pass null. Later states are chained through the previous state's _nextState.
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

        /// <summary>A creature's death: it waits for the deaths chained with it, then the creature sinks; clicks wait meanwhile.</summary>
        private static GameObject BuildDeathEvent()
        {
            GameObject root = StandIn.Content.MakePrefab("GameEvent_Death", typeof(GameEventController), typeof(LifeTime));
            StandIn.Content.Set(root.GetComponent<GameEventController>(), "_inhibitsInteraction", true);
            // Waits for the deaths chained with it, for at least _minimumSeconds, while its own
            // duration is 0.
            GameEventStateWaitForDeaths wait = State<GameEventStateWaitForDeaths>(root, "WaitForDeaths", 0f, null);
            StandIn.Content.Set(wait, "_minimumSeconds", 0.3f);
            // Sink lasts 0.3 s, the same as the sink action's _duration, so the action spans the
            // whole state.
            GameEventState sink = State<GameEventState>(root, "Sink", 0.3f, wait);
            GameEventActionSink sinkAction = sink.gameObject.AddComponent<GameEventActionSink>();
            StandIn.Content.Set(sinkAction, "_speed", 1f);
            StandIn.Content.Set(sinkAction, "_duration", 0.3f);
            return root;
        }

        private static GameObject BuildActivationSequence()
        {
            // The controller first: the sequence requires one and would add a second.
            GameObject root = StandIn.Content.MakePrefab("GameEvent_PassiveActivation", typeof(GameEventController), typeof(LifeTime),
                typeof(PassiveActivationSequence));
            // The queue state gets 30 s against fractions of a second for every later state.
            PassiveActivationStateQueue queue = State<PassiveActivationStateQueue>(root, "Queue", 30f, null);
            PassiveActivationStateRaise raisePassive = State<PassiveActivationStateRaise>(root, "RaisePassive", 0.4f, queue);
            StandIn.Content.Set(raisePassive, "_cards", PassiveActivationTarget.PASSIVE_CARD);
            PassiveActivationStateRaise raisePaid = State<PassiveActivationStateRaise>(root, "RaisePaid", 0.4f, raisePassive);
            StandIn.Content.Set(raisePaid, "_cards", PassiveActivationTarget.PAID_CARDS);
            // Only the paid cards are laid out in a row.
            StandIn.Content.Set(raisePaid, "_arrangeInRow", true);
            PassiveActivationStateBurn burn = State<PassiveActivationStateBurn>(root, "Burn", 0.6f, raisePaid);
            // Strike is built inside the argument, so it is chained after Burn before ReturnToHand
            // is chained after Strike. The order stays Burn, Strike, ReturnToHand.
            State<PassiveActivationStateReturnToHand>(root, "ReturnToHand", 0.1f,
                State<PassiveActivationStateStrike>(root, "Strike", 0.1f, burn));
            return root;
        }

        /// <summary>
        /// A buff prefab: the behaviour, its visual data (name, picture, HUD widget, bubble above a creature) and
        /// the effects it drives; registered for the run save under "Buff_&lt;key&gt;".
        /// </summary>
        private static T Buff<T>(string key, BuffPropertiesEnum properties, GameObject targetEffect, params Type[] effects)
            where T : BuffBehaviour
        {
            // The behaviour and visual data come first, then any effect types, all on one object.
            List<Type> types = new List<Type> { typeof(T), typeof(BuffVisualData) };
            types.AddRange(effects);
            GameObject prefab = StandIn.Content.MakePrefab("Buff_" + key, types.ToArray());
            T buff = prefab.GetComponent<T>();
            StandIn.Content.Set(buff, "_buffProperties", properties);
            BuffVisualData visualData = prefab.GetComponent<BuffVisualData>();
            // Each buff gets its own widget prefab, named BuffWidget_ plus the key.
            StandIn.Content.Set(visualData, "_buffWidgetPrefab", Widget(key));
            StandIn.Content.Set(visualData, "_buffIllustrationSprite", Art.Sprite("buff_" + key));
            StandIn.Content.Set(visualData, "_damageNumberPrefab", Number);
            StandIn.Content.Set(visualData, "_targetEffectPrefab", targetEffect);
            // The key feeds every name: for fear, buff_fear names the text and the sprite, and
            // buff_fear_desc names the description.
            StandIn.Content.Set(visualData, "_name", "buff_" + key);
            StandIn.Content.Set(visualData, "_description", "buff_" + key + "_desc");
            StandIn.Content.Set(visualData, "_showBubble", true);
            RunContentRegistry.Register(prefab.name, prefab);
            return buff;
        }

        /// <summary>
        /// The buff's widget on the player's buff panel: its picture, a bubble per turn, and its messages.
        /// </summary>
        private static GameObject Widget(string key)
        {
            GameObject widget = StandIn.Content.MakePrefab("BuffWidget_" + key, typeof(RectTransform), typeof(Image),
                typeof(BuffWidgetController));
            widget.GetComponent<Image>().sprite = Art.Sprite("buff_" + key);
            GameObject bar = RunCards.Child(widget, "Turns", typeof(RectTransform), typeof(BuffDurationBarController));
            // Kept inactive. The bar controller holds it as _roundBubbleReference.
            GameObject bubble = RunCards.Child(bar, "Bubble", typeof(RectTransform), typeof(Image));
            bubble.GetComponent<Image>().sprite = Art.Sprite("turn");
            bubble.SetActive(false);
            StandIn.Content.Set(bar.GetComponent<BuffDurationBarController>(), "_roundBubbleReference", bubble);
            GameObject numbers = RunCards.Child(widget, "Messages", typeof(DamageNumberSpawner));
            StandIn.Content.Set(numbers.GetComponent<DamageNumberSpawner>(), "_damageNumberPrefab", Number);
            // Wired to the duration bar, the message spawner and the root Image, all made above.
            BuffWidgetController controller = widget.GetComponent<BuffWidgetController>();
            StandIn.Content.Set(controller, "_buffDurationBarController", bar.GetComponent<BuffDurationBarController>());
            StandIn.Content.Set(controller, "_damageNumberSpawner", numbers.GetComponent<DamageNumberSpawner>());
            StandIn.Content.Set(controller, "_illustrationImage", widget.GetComponent<Image>());
            return widget;
        }
    }
}
