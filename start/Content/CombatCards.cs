/*
 * Builds every player card definition once, through the static Register. Register first makes sure
 * CombatContent's prefabs exist, because the cards point at its events and buff prefabs. Each card
 * is made by RunCards.Make and then given its values by setting named fields. The helpers build on
 * one another: Combat sets the tag and hit event, and Damage, CombatOf and ApplyBuff build combat
 * spells on top of it. Player and PlayerBuff do the same for table spells, and BoardSpell wires up
 * a board interaction. Tarot and Levels change a definition that already exists, so they must run
 * after the helper that made it.
 */
using System;
using System.Collections.Generic;
using Buffs;
using Buffs.BuffBehaviours;
using Cards;
using Cards.Passives;
using Cards.Tarots;
using Cards.Upgrades;
using CombatSpells;
using DungeonSpells;
using DungeonTileInteractions;
using Enums;
using PlayerSpells;
using UnityEngine;

namespace Start.Data
{
    /// <summary>
    /// The player's cards: combat spells (dropped on a creature), player spells (dropped on the table), the passive,
    /// the tarots, and the four that pick their target on the board (dungeon spells with the board's interactions).
    /// </summary>
    public static class CombatCards
    {
        /// <summary>
        /// Set before any card is built, so a second call, or a call made during building, returns
        /// at once and adds no duplicates.
        /// </summary>
        private static bool _registered;

        public static void Register()
        {
            if (_registered)
            {
                return;
            }
            _registered = true;
            // Must come before every card below, because their fields read CombatContent's
            // HitEvent, buff prefabs, ActivationSequence and Setup.
            CombatContent.Build();

            Damage(CardId.EXAMPLE, HeroId.COMMON, 1, 0, DamageTypeEnum.PHYSICAL, 1);
            // After the tag, CombatOf takes the spell's fields as name/value pairs: here
            // _damageType SOUL, _damage 2, _healAmount 2 and _apGainAtFullHp 1.
            CombatOf<CombatSpellLifeDrain>(CardId.LIFE_DRAIN, HeroId.WITCH, 2, 0, "_damageType", DamageTypeEnum.SOUL,
                "_damage", 2, "_healAmount", 2, "_apGainAtFullHp", 1);
            Damage(CardId.SHADOW_BOLT, HeroId.WITCH, 2, 0, DamageTypeEnum.MAGIC, 3);
            // Duration 2 and amount 0 go into a BuffSetupData added to this card's own object. The
            // first upgrade level below changes that component's duration.
            CardDefinition fear = ApplyBuff(CardId.FEAR, HeroId.WITCH, 1, 0, CombatContent.Fear, 2, 0);
            // One more turn, then its second level weakens the frightened creature's hits back (Fear's WEAKEN_ATTACK).
            StandIn.Content.Set(fear, "_upgradeLevels", new List<CardUpgradeLevel>
            {
                CardUpgradeLevel.Create(new[] { new CardParameterModification(fear.GetComponent<BuffSetupData>(), "duration",
                    CardParameterOperation.ADD, 1) }, null, null),
                CardUpgradeLevel.Create(null, new[] { new CardFeatureActivation(fear.GetComponent<CombatSpellApplyBuff>(),
                    CardFeature.WEAKEN_ATTACK) }, "card_fear_weaken"),
            });
            // Costs 0 action points. Its damage comes per HP plus a bonus of 1 rather than from a
            // fixed _damage.
            CombatOf<CombatSpellDamageConsumeLife>(CardId.SOUL_TAP, HeroId.WITCH, 0, CardTagEnum.SACRIFICE,
                "_damageType", DamageTypeEnum.SOUL, "_damagePerHp", 1, "_bonusDamage", 1);
            // One creature at a time mirrors the hero's hits: a second Mirror takes it off the first.
            StandIn.Content.Set(ApplyBuff(CardId.MIRROR_AFFLICTION, HeroId.WITCH, 1, CardTagEnum.AFFLICTION, CombatContent.MirrorAffliction, 3, 0)
                .GetComponent<BuffSetupData>(), "_dungeonUniqueTag", "mirror");
            Damage(CardId.FIREBOLT, HeroId.WITCH, 2, 0, DamageTypeEnum.FIRE, 3);
            Damage(CardId.STAFF_SWIPE, HeroId.ADVENTURER, 1, CardTagEnum.COMBO, DamageTypeEnum.PHYSICAL, 2);
            ApplyBuff(CardId.ENTANGLE, HeroId.DRUID, 1, CardTagEnum.SPROUT, CombatContent.Entangle, 2, 0);
            // The counted tag is the same COMBO tag the card itself carries.
            CombatOf<CombatSpellDamagePerTaggedCard>(CardId.STAFF_COMBO, HeroId.DRUID, 1, CardTagEnum.COMBO,
                "_countedTag", CardTagEnum.COMBO, "_damagePerCard", 2);
            // Its hit is the buff's own; an upgrade makes it cheaper instead of growing its lasting turns (0 = until the hit).
            CardDefinition deathPromise = ApplyBuff(CardId.DEATH_PROMISE, HeroId.WITCH, 1, CardTagEnum.AFFLICTION, CombatContent.DeathPromise, 0, 0);
            // The definition is also the component changed: one level adds -1 to ap_cost, taking
            // this card from 1 to 0.
            Levels(deathPromise, deathPromise, "ap_cost", -1, 1);
            CombatSpellLastWord lastWord = CombatOf<CombatSpellLastWord>(CardId.LAST_WORD, HeroId.WITCH, 1, 0,
                "_damageType", DamageTypeEnum.SOUL, "_bonusDamage", 1);
            // It looks for itself in the hand while it is cast, so it leaves the hand after its effect.
            StandIn.Content.Set(lastWord.GetComponent<CardDefinition>(), "_consumeOnPlay", false);
            // Damage puts CombatSpellDamage first and the given extra types after it. Only the
            // draw spell's tag is set here, because its damage was set inside Damage.
            StandIn.Content.Set(Damage(CardId.SHADOW_SLASH, HeroId.WITCH, 2, 0, DamageTypeEnum.MAGIC, 2, typeof(CombatSpellDrawCard))
                .GetComponent<CombatSpellDrawCard>(), "_cardTagToDraw", CardTagEnum.AFFLICTION);
            Damage(CardId.THORN_LASH, HeroId.DRUID, 1, CardTagEnum.SPROUT, DamageTypeEnum.PHYSICAL, 2);
            // The local Set takes any number of pairs, so _tag and _discount are both set on the
            // discount spell in one call.
            Set(Damage(CardId.ENDLESS_WHACKS, HeroId.DRUID, 1, CardTagEnum.COMBO, DamageTypeEnum.PHYSICAL, 1, typeof(CombatSpellAddCostDiscount))
                .GetComponent<CombatSpellAddCostDiscount>(), "_tag", CardTagEnum.COMBO, "_discount", 1);
            StandIn.Content.Set(Damage(CardId.EARLY_STRIKE, HeroId.ADVENTURER, 0, CardTagEnum.COMBO, DamageTypeEnum.PHYSICAL, 1,
                typeof(CombatSpellDrawCard)).GetComponent<CombatSpellDrawCard>(), "_cardTagToDraw", CardTagEnum.COMBO);
            // Agony cast again on a creature replaces the one it has.
            StandIn.Content.Set(ApplyBuff(CardId.AGONY, HeroId.WITCH, 1, CardTagEnum.AFFLICTION, CombatContent.Agony, 4, 1)
                .GetComponent<BuffSetupData>(), "_targetUniqueTag", "agony");
            CombatSpellDevour devour = CombatOf<CombatSpellDevour>(CardId.WHISKERED_DEVOURER, HeroId.WITCH, 1, 0, "_damageType", DamageTypeEnum.PHYSICAL,
                "_damagePerDiscard", 2);
            StandIn.Content.Set(devour.GetComponent<CardDefinition>(), "_liveDescriptionSuffix", "card_whiskered_devourer_live");
            CombatOf<CombatSpellSwapHp>(CardId.YOUR_LIFE_IS_MINE, HeroId.WITCH, 3, 0);
            // Made with cost 0, but Tarot below sets the cost to 0 in any case, together with 0
            // charges.
            CombatSpellCardDefinition tormentum = Damage(CardId.TORMENTUM, HeroId.WITCH, 0, CardTagEnum.AFFLICTION, DamageTypeEnum.SOUL, 1,
                typeof(TarotEnterHandDamageAfflicted));
            Tarot(tormentum, 0);
            // Its enter-hand effect uses the shared hit event and the activation sequence, both
            // made in CombatContent.Build.
            Set(tormentum.GetComponent<TarotEnterHandDamageAfflicted>(), "_targetGameEventPrefab", CombatContent.HitEvent,
                "_entrySequence", CombatContent.ActivationSequence);

            // Player sets both of the spell's event prefabs to HitEvent before applying these
            // pairs, so _healAmount 3 is the only value set here.
            Player(CardId.MINOR_HEALING, HeroId.ADVENTURER, 1, 0, typeof(PlayerSpellHealing), "_healAmount", 3);
            // PlayerBuff passes tag value 0 to Player. The 3 and 1 are the buff's duration and
            // amount, stored in a BuffSetupData on the card.
            PlayerBuff<PlayerSpellHealingOverTime>(CardId.MINOR_HEALING_POTION, HeroId.ADVENTURER, 0, CombatContent.HealingOverTime, 3, 1);
            Player(CardId.BAMBOO_SNACK, HeroId.COMMON, 0, 0, typeof(PlayerSpellGainActionPointsOrHeal),
                "_actionPointGain", 1, "_healAtFullActionPoints", 2, "_healGameEventPrefab", CombatContent.HealEvent);
            // WildForm and NatureShield both use plain PlayerSpellBuff and differ only in cost,
            // buff prefab, duration and amount.
            PlayerBuff<PlayerSpellBuff>(CardId.WILD_FORM, HeroId.DRUID, 2, CombatContent.WildForm, 3, 2);
            PlayerBuff<PlayerSpellBuff>(CardId.NATURE_SHIELD, HeroId.DRUID, 1, CombatContent.NatureShield, 3, 0);
            Player(CardId.SEALED_PACT, HeroId.WITCH, 1, CardTagEnum.AFFLICTION, typeof(PlayerSpellSealedPact),
                "_damageAmount", 3, "_damageType", DamageTypeEnum.SOUL);
            Player(CardId.SHADOW_RADIANCE, HeroId.WITCH, 2, 0, typeof(PlayerSpellShadowRadiance),
                "_damageAmount", 1, "_damageType", DamageTypeEnum.MAGIC);
            Player(CardId.BLOOD_PACT, HeroId.WITCH, 0, CardTagEnum.SACRIFICE, typeof(PlayerSpellDamageSelf),
                "_damage", 2, "_damageType", DamageTypeEnum.SOUL);
            // Refers to Tormentum by CardId, not by object, with _count 2 and _charges 0.
            Player(CardId.SOUL_BURST, HeroId.WITCH, 1, 0, typeof(PlayerSpellAddTarotToDeck),
                "_tarot", CardId.TORMENTUM, "_count", 2, "_charges", 0);
            Player(CardId.SPIRITS_FLOW, HeroId.WITCH, 0, 0, typeof(PlayerSpellSpiritsFlow));
            // Points at the same Entangle prefab that the ENTANGLE card applies, with 2 extra
            // turns.
            Player(CardId.CLINGY_VINES, HeroId.DRUID, 0, CardTagEnum.SPROUT, typeof(PlayerSpellExtendBuff),
                "_buffPrefab", CombatContent.Entangle, "_extraTurns", 2);
            Player(CardId.MEDITATION, HeroId.DRUID, 0, 0, typeof(PlayerSpellSkipTurn), "_actionPointsRecovered", 1);
            // Upgrades add a creature to collect rather than lasting turns (0 = until it has collected them all).
            CardDefinition soulCollector = PlayerBuff<PlayerSpellBuff>(CardId.SOUL_COLLECTOR, HeroId.WITCH, 1, CombatContent.SoulCollector, 0, 2);
            // Two identical levels, each adding 1 to buff_amount on the BuffSetupData that
            // PlayerBuff added. The lasting turns stay 0.
            Levels(soulCollector, soulCollector.GetComponent<BuffSetupData>(), "buff_amount", 1, 2);
            // Animula is the tarot the SoulCollector buff sends to the deck by id: a 0-cost player
            // spell with 0 charges.
            Tarot(Player(CardId.ANIMULA, HeroId.WITCH, 0, 0, typeof(PlayerSpellGainResource),
                "_resourceType", ResourceTypeEnum.ACTION_POINTS, "_amountGained", 1), 0);

            // Passives skip the combat and player helpers, so no tag or hit event is set. The 0 is
            // the AP cost.
            PassiveCardDefinition deathCanWait = RunCards.Make<PassiveCardDefinition>(CardId.DEATH_CAN_WAIT, HeroId.WITCH, 0,
                typeof(PassiveEffectSpendTaggedCards));
            // The cost tag is AFFLICTION and _hpLeft is 1. The activation sequence is the shared
            // prefab from CombatContent.
            Set(deathCanWait.GetComponent<PassiveEffectSpendTaggedCards>(), "_activationSequence", CombatContent.ActivationSequence,
                "_costTag", CardTagEnum.AFFLICTION, "_hpLeft", 1);

            // Damages directly rather than picking through a board interaction, so it is made
            // without BoardSpell and keeps _consumeOnPlay as Make left it.
            DungeonSpellCardDefinition lightning = RunCards.Make<DungeonSpellCardDefinition>(CardId.LIGHTNING, HeroId.WITCH, 3,
                typeof(DungeonSpellDamage));
            Set(lightning.GetComponent<DungeonSpellDamage>(), "_damageType", DamageTypeEnum.LIGHTNING, "_damage", 3,
                "_gameEventPrefab", CombatContent.HitEvent);
            DungeonTileInteractionApplyBuff hex = BoardSpell<DungeonTileInteractionApplyBuff>(CardId.HEX, HeroId.WITCH, 1, CardTagEnum.AFFLICTION);
            // BoardSpell puts all components on one object, so Setup adds the BuffSetupData
            // (duration 3, amount 2) to the card's own object. The buff only lands on targets with
            // the AFFLICTION property.
            Set(hex, "_buffBehaviour", CombatContent.Hex, "_buffSetupData", CombatContent.Setup(hex.gameObject, 3, 2),
                "_requiredTargetProperties", BuffPropertiesEnum.AFFLICTION, "_refuseTargetAlreadyCarryingBuff", true);
            DungeonTileInteractionJamTrap jam = BoardSpell<DungeonTileInteractionJamTrap>(CardId.MEDDLING_TANGLE, HeroId.DRUID, 1, CardTagEnum.SPROUT);
            // The trap jam takes a plain _duration of 3 instead of a BuffSetupData.
            Set(jam, "_buffBehaviour", CombatContent.Jam, "_duration", 3);
            DungeonTileInteractionDamagePerCharge sagitta = BoardSpell<DungeonTileInteractionDamagePerCharge>(CardId.SAGITTA, HeroId.ADVENTURER, 0, 0);
            Set(sagitta, "_damageType", DamageTypeEnum.RANGED, "_damagePerCharge", 1);
            // The interaction shares its object with the card definition, so GetComponent reaches
            // the definition. Tarot then gives it 3 charges and a cost of 0.
            Tarot(sagitta.GetComponent<DungeonSpellCardDefinition>(), 3);
        }

        /// <summary>
        /// Every combat card passes through here. The card gets its tag, and every CombatSpell on
        /// it, however many, gets HitEvent before the caller sets its own fields.
        /// </summary>
        private static CombatSpellCardDefinition Combat(CardId id, HeroId hero, int apCost, CardTagEnum tag, params Type[] spells)
        {
            CombatSpellCardDefinition definition = RunCards.Make<CombatSpellCardDefinition>(id, hero, apCost, spells);
            StandIn.Content.Set(definition, "_cardTag", tag);
            foreach (CombatSpell spell in definition.GetComponents<CombatSpell>())
            {
                StandIn.Content.Set(spell, "_gameEventPrefab", CombatContent.HitEvent);
            }
            return definition;
        }

        /// <summary>A combat spell card of the one spell T, with the spell's fields set.</summary>
        private static T CombatOf<T>(CardId id, HeroId hero, int apCost, CardTagEnum tag, params object[] fields) where T : CombatSpell
        {
            // The card holds only T, so GetComponent<T> finds the one spell that was just made.
            T spell = Combat(id, hero, apCost, tag, typeof(T)).GetComponent<T>();
            Set(spell, fields);
            return spell;
        }

        /// <summary>A combat spell dealing damage, then the other spells given (set by the caller).</summary>
        private static CombatSpellCardDefinition Damage(CardId id, HeroId hero, int apCost, CardTagEnum tag, DamageTypeEnum type, int damage,
            params Type[] moreSpells)
        {
            // Extra types [CombatSpellDrawCard] give [CombatSpellDamage, CombatSpellDrawCard].
            // With no extras the card has only the damage spell.
            Type[] spells = new Type[moreSpells.Length + 1];
            spells[0] = typeof(CombatSpellDamage);
            moreSpells.CopyTo(spells, 1);
            CombatSpellCardDefinition definition = Combat(id, hero, apCost, tag, spells);
            Set(definition.GetComponent<CombatSpellDamage>(), "_damageType", type, "_damage", damage);
            return definition;
        }

        private static CardDefinition ApplyBuff(CardId id, HeroId hero, int apCost, CardTagEnum tag, BuffBehaviour buff, int duration, int amount)
        {
            CombatSpellCardDefinition definition = Combat(id, hero, apCost, tag, typeof(CombatSpellApplyBuff));
            // The spell is pointed at the shared buff prefab and at a setup made on this card, so
            // each card applies the same prefab with its own duration and amount.
            Set(definition.GetComponent<CombatSpellApplyBuff>(), "_buffBehaviour", buff,
                "_buffSetupData", CombatContent.Setup(definition.gameObject, duration, amount));
            return definition;
        }

        private static PlayerSpellCardDefinition Player(CardId id, HeroId hero, int apCost, CardTagEnum tag, Type spell, params object[] fields)
        {
            PlayerSpellCardDefinition definition = RunCards.Make<PlayerSpellCardDefinition>(id, hero, apCost, spell);
            StandIn.Content.Set(definition, "_cardTag", tag);
            // The card is made with a single spell type, so this finds that spell. PlayerBuff
            // later reaches the same component as T.
            PlayerSpell playerSpell = definition.GetComponent<PlayerSpell>();
            StandIn.Content.Set(playerSpell, "_gameEventPrefab", CombatContent.HitEvent);
            StandIn.Content.Set(playerSpell, "_targetGameEventPrefab", CombatContent.HitEvent);
            // Caller pairs are applied last, after both event prefabs.
            Set(playerSpell, fields);
            return definition;
        }

        private static CardDefinition PlayerBuff<T>(CardId id, HeroId hero, int apCost, BuffBehaviour buff, int duration, int amount) where T : PlayerSpellBuff
        {
            // The tag is fixed at 0 and no extra pairs are passed. The buff and its setup are set
            // afterwards on the T component.
            PlayerSpellCardDefinition definition = Player(id, hero, apCost, 0, typeof(T));
            Set(definition.GetComponent<T>(), "_buffToApply", buff, "_buffSetupData", CombatContent.Setup(definition.gameObject, duration, amount));
            return definition;
        }

        /// <summary>Upgrade levels that each add <paramref name="step"/> to one parameter of the card.</summary>
        private static void Levels(CardDefinition definition, Component target, string parameter, int step, int count)
        {
            // One identical level per count. With step 1 and count 2, the parameter grows by 1 at
            // level 1 and by 1 again at level 2. The list replaces the card's _upgradeLevels
            // field.
            List<CardUpgradeLevel> levels = new List<CardUpgradeLevel>();
            for (int level = 1; level <= count; level++)
            {
                levels.Add(CardUpgradeLevel.Create(new[] { new CardParameterModification(target, parameter, CardParameterOperation.ADD, step) },
                    null, null));
            }
            StandIn.Content.Set(definition, "_upgradeLevels", levels);
        }

        /// <summary>A card that picks a creature or trap on the board around a tile, through the board's interaction T.</summary>
        private static T BoardSpell<T>(CardId id, HeroId hero, int apCost, CardTagEnum tag) where T : DungeonTileInteraction
        {
            // Two spell components: DungeonSpellTileInteraction at card level, and the interaction
            // T, which the first is then pointed at.
            DungeonSpellCardDefinition definition = RunCards.Make<DungeonSpellCardDefinition>(id, hero, apCost,
                typeof(DungeonSpellTileInteraction), typeof(T));
            StandIn.Content.Set(definition, "_cardTag", tag);
            // Paid once the pick on the board is done, so a cancelled pick costs nothing.
            StandIn.Content.Set(definition, "_consumeOnPlay", false);
            T interaction = definition.GetComponent<T>();
            // Without this link the card-level spell would hold no interaction to run.
            StandIn.Content.Set(definition.GetComponent<DungeonSpellTileInteraction>(), "_dungeonTileInteraction", interaction);
            StandIn.Content.Set(interaction, "_gameEventPrefab", CombatContent.HitEvent);
            return interaction;
        }

        private static void Tarot(CardDefinition definition, int charges)
        {
            // Sets the AP cost to 0 whatever the card was made with, so this must run after the
            // helper that set the cost.
            StandIn.Content.Set(definition, "_tarot", true);
            StandIn.Content.Set(definition, "_tarotMaxCharges", charges);
            StandIn.Content.Set(definition, "_actionPointCost", 0);
        }

        /// <summary>Sets field/value pairs on a component.</summary>
        private static void Set(Component target, params object[] fields)
        {
            // The pairs must be names as strings followed by values. An odd count throws
            // IndexOutOfRangeException at the last name, and a non-string name fails the cast.
            for (int i = 0; i < fields.Length; i += 2)
            {
                StandIn.Content.Set(target, (string)fields[i], fields[i + 1]);
            }
        }
    }
}
