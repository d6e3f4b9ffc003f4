/*
 * Turns card ids and effect types into card definition prefabs and the card views those
 * definitions point to. Make and MakeTileCard both go through MakeDefinition. MakeDefinition
 * builds one prefab holding the definition and its effect components, fills the definition's
 * fields and links the effect component that the definition kind expects. Each definition's card
 * prefab comes from View, which builds one view per card kind on first request and caches it in
 * _views, so every definition of a kind shares the same view object. Definitions made by Make are
 * registered under the Cards resource path, where the guild's card database later loads them.
 */
using System;
using System.Collections.Generic;
using Cards;
using Cards.Passives;
using CombatSpells;
using DecksOfCards;
using DungeonSpells;
using Enums;
using HighlightPlus;
using Interaction;
using Interaction.Actions;
using PlayerSpells;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Visual;
using Visual.ModularEffect;

namespace Start.Data
{
    /// <summary>
    /// Builds card definition assets and the card views they spawn. Make gives a definition prefab
    /// named after its id, with its effect components wired, registered under Resources "Cards".
    /// </summary>
    public static class RunCards
    {
        /// <summary>
        /// Cache of built card views, keyed by the card component type (DungeonTileCard,
        /// CombatSpellCard...). It is static, so a view built once is reused by every later
        /// MakeDefinition call for as long as the class lives, and entries are never removed.
        /// </summary>
        private static readonly Dictionary<Type, GameObject> _views = new Dictionary<Type, GameObject>();

        /// <summary>
        /// A card definition of type TDef with the effect components (DungeonSpell, CombatSpell...,
        /// PlayerSpell or PassiveEffect) on the same object. Title and description keys are
        /// "card_&lt;id&gt;" and "card_&lt;id&gt;_desc" in lower case.
        /// </summary>
        public static TDef Make<TDef>(CardId id, HeroId hero, int apCost, params Type[] effects) where TDef : CardDefinition
        {
            // The key comes from the enum name in invariant lower case, so an id FOO_BAR gives the
            // title key card_foo_bar and, in MakeDefinition, the description key
            // card_foo_bar_desc; the invariant casing keeps the keys the same on every machine
            // culture.
            string key = "card_" + id.ToString().ToLowerInvariant();
            // The enum name also becomes the prefab name, which MakeDefinition lower-cases to look
            // up the illustration texture.
            TDef definition = MakeDefinition<TDef>(id.ToString(), id, hero, apCost, key, effects);
            // Registered under Cards/ plus the id; the guild's card database reads every
            // definition under Cards, so a card not made through Make never reaches it, and two
            // cards with the same id would share one path.
            StandIn.Content.RegisterResource("Cards/" + id, definition);
            return definition;
        }

        /// <summary>
        /// A dungeon tile card placing the tile prefab; named <paramref name="name"/>, not registered
        /// (every tile card has the id DUNGEON_TILE).
        /// </summary>
        public static DungeonTileCardDefinition MakeTileCard(string name, GameObject tilePrefab)
        {
            // Every tile card gets the id DUNGEON_TILE, the common hero, a zero AP cost and the
            // fixed key card_dungeon_tile, so only the name and the tile prefab tell two tile
            // cards apart; no effect types are added.
            DungeonTileCardDefinition definition = MakeDefinition<DungeonTileCardDefinition>(
                name, CardId.DUNGEON_TILE, HeroId.COMMON, 0, "card_dungeon_tile", Array.Empty<Type>());
            // Set after MakeDefinition because the tile prefab is the one field the shared builder
            // does not fill.
            StandIn.Content.Set(definition, "_dungeonTilePrefab", tilePrefab);
            return definition;
        }

        private static TDef MakeDefinition<TDef>(string name, CardId id, HeroId hero, int apCost, string key, Type[] effects)
            where TDef : CardDefinition
        {
            // The definition type comes first and the effect types follow, so the definition and
            // every effect component sit on one object, where the switch below finds them with
            // GetComponent.
            List<Type> types = new List<Type> { typeof(TDef) };
            types.AddRange(effects);
            GameObject prefab = StandIn.Content.MakePrefab(name, types.ToArray());
            TDef definition = prefab.GetComponent<TDef>();
            StandIn.Content.Set(definition, "_cardId", id);
            StandIn.Content.Set(definition, "_heroId", hero);
            StandIn.Content.Set(definition, "_actionPointCost", apCost);
            StandIn.Content.Set(definition, "_title", key);
            StandIn.Content.Set(definition, "_description", key + "_desc");
            // The illustration texture is looked up by the lower-cased prefab name: the enum name
            // for Make, the given name for tile cards.
            StandIn.Content.Set(definition, "_illustration", Art.Texture(name.ToLowerInvariant()));
            // View returns the cached view of this definition's kind, so all definitions of one
            // kind point to the same card prefab object.
            StandIn.Content.Set(definition, "_cardPrefab", View(definition));

            // Links the effect component each kind expects; a definition type matching none of the
            // cases gets no effect link, and GetComponent leaves the field null when the effect
            // type was not among those passed in.
            switch (definition)
            {
                case DungeonSpellCardDefinition _:
                    StandIn.Content.Set(definition, "_dungeonSpell", prefab.GetComponent<DungeonSpell>());
                    break;
                case CombatSpellCardDefinition _:
                    // Combat spell cards take every CombatSpell on the prefab, in component order,
                    // so one card can carry several combat effects; the other kinds link only the
                    // first matching component.
                    StandIn.Content.Set(definition, "_combatSpellList", new List<CombatSpell>(prefab.GetComponents<CombatSpell>()));
                    break;
                case PlayerSpellCardDefinition _:
                    StandIn.Content.Set(definition, "_playerSpell", prefab.GetComponent<PlayerSpell>());
                    break;
                case PassiveCardDefinition _:
                    StandIn.Content.Set(definition, "_passiveEffect", prefab.GetComponent<PassiveEffect>());
                    break;
            }

            return definition;
        }

        /// <summary>
        /// The card view of the definition's kind, built once per kind.
        /// </summary>
        private static GameObject View(CardDefinition definition)
        {
            // Arms are tried in order and the first match decides; any definition matching none of
            // the four named kinds, passive cards included, gets the PassiveCard view.
            Type cardType = definition switch
            {
                DungeonTileCardDefinition _ => typeof(DungeonTileCard),
                DungeonSpellCardDefinition _ => typeof(DungeonSpellCard),
                CombatSpellCardDefinition _ => typeof(CombatSpellCard),
                PlayerSpellCardDefinition _ => typeof(PlayerSpellCard),
                _ => typeof(PassiveCard),
            };

            // A view is built and stored only on the first request for a card type; later calls
            // return the same object, so any change to a built view reaches every definition of
            // that kind.
            if (!_views.TryGetValue(cardType, out GameObject view))
            {
                view = BuildView(cardType);
                _views.Add(cardType, view);
            }
            return view;
        }

        private static GameObject BuildView(Type cardType)
        {
            // The view is named after the card type, for example CardCombatSpellCard, and carries
            // the card component together with the pickup, interaction, highlight, smoothing and
            // effect components that the fields below link to one another.
            GameObject view = StandIn.Content.MakePrefab("Card" + cardType.Name, cardType, typeof(CardController),
                typeof(ActionPickupCard), typeof(InteractionController), typeof(CardReadyPosition),
                typeof(Game.GameProgressiveId), typeof(GenericHighlight), typeof(GenericHighlightColor), typeof(HighlightEffect),
                typeof(PositionSmoother), typeof(ModularEffectController));
            Card card = (Card)view.GetComponent(cardType);
            MeshRenderer body = Child(view, "Body", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            GameObject illustration = Child(view, "Illustration", typeof(MeshRenderer));
            GameObject type = Child(view, "Type", typeof(TextMeshProUGUI));
            // The Type text starts hidden, although the card still receives it as _typeText.
            type.SetActive(false);
            GameObject apBubble = Child(view, "APCost", typeof(Image));
            apBubble.GetComponent<Image>().sprite = Art.Sprite("ap");
            GameObject hpBubble = Child(view, "HPCost", typeof(Image));
            hpBubble.GetComponent<Image>().sprite = Art.Sprite("hp");
            GameObject exhaust = Child(view, "Exhaust", typeof(TextMeshProUGUI));
            exhaust.GetComponent<TextMeshProUGUI>().text = "Exhaust";
            GameObject tarot = Child(view, "Tarot", typeof(Image));
            tarot.GetComponent<Image>().sprite = Art.Sprite("tarot");

            StandIn.Content.Set(card, "_actionPickupCard", view.GetComponent<ActionPickupCard>());
            StandIn.Content.Set(card, "_genericHighlight", view.GetComponent<GenericHighlight>());
            StandIn.Content.Set(card, "_genericHighlightColor", view.GetComponent<GenericHighlightColor>());
            StandIn.Content.Set(card, "_playableHighlight", view.GetComponent<HighlightEffect>());
            StandIn.Content.Set(card, "_IllustrationObject", illustration);
            StandIn.Content.Set(card, "_illustrationRender", illustration.GetComponent<MeshRenderer>());
            StandIn.Content.Set(card, "_bodyRenderer", body);
            StandIn.Content.Set(card, "_typeText", type.GetComponent<TextMeshProUGUI>());
            StandIn.Content.Set(card, "_nameText", Child(view, "Name", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            StandIn.Content.Set(card, "_apCostText", Child(view, "Cost", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            StandIn.Content.Set(card, "_descriptionText", Child(view, "Description", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            StandIn.Content.Set(card, "_upgradeMarkText", Child(view, "UpgradeMark", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            StandIn.Content.Set(card, "_tarotChargesText", Child(view, "Charges", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            StandIn.Content.Set(card, "_apCostBubble", apBubble);
            StandIn.Content.Set(card, "_hpCostBubble", hpBubble);
            StandIn.Content.Set(card, "_exhaustObject", exhaust);
            StandIn.Content.Set(card, "_tarotObject", tarot);
            // CardController and ActionPickupCard both point back at the card component, and
            // GenericHighlightColor tints only the Body renderer, leaving the illustration
            // untouched.
            StandIn.Content.Set(view.GetComponent<CardController>(), "_card", card);
            StandIn.Content.Set(view.GetComponent<ActionPickupCard>(), "_card", card);
            StandIn.Content.Set(view.GetComponent<GenericHighlightColor>(), "_renderers", new Renderer[] { body });

            // Dungeon cards are played in the card turn only.
            if (cardType == typeof(DungeonTileCard) || cardType == typeof(DungeonSpellCard))
            {
                StandIn.Content.Set(view.GetComponent<ActionPickupCard>(), "_allowedPhases", GamePhaseEnum.DUNGEON_CARD_TURN);
            }

            return view;
        }

        /// <summary>
        /// A template child of a prefab.
        /// </summary>
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            // Each child is itself made with MakePrefab and parented with worldPositionStays
            // false, so it keeps its own local position, rotation and scale under the parent
            // instead of being adjusted to hold a world pose.
            GameObject child = StandIn.Content.MakePrefab(name, components);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
