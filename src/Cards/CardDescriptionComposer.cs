using System;
using System.Collections.Generic;
using Enums;
using Managers;
using Stats;
using UnityEngine;
using CopyState = Cards.CopyState;
using Cards.Tarots;
using Cards.Upgrades;

namespace Cards
{
    /// <summary>
    /// Builds a card's text:
    ///
    ///   [TAROT.] [EXHAUST.] [TAG_A. TAG_B:] [description]
    ///
    /// The tags - joined in <see cref="CardTagEnum"/> flag order - form one
    /// smallcaps bold group styled by the "CardDescriptionTags" TMP style.
    /// The description is the localized text, with its variables bound first;
    /// a live description may add a bold suffix line, and each reached upgrade
    /// level's line follows.
    /// </summary>
    public static class CardDescriptionComposer
    {
        public const string ExhaustLabelKey = "card_exhaust";
        public const string TarotLabelKey = "card_tarot";
        public const string TarotDescriptionKey = "card_tag_description_tarot";
        public const string TarotChargesVariable = "card_charges";

        public const string ExhaustDescriptionKey = "card_tag_description_exhaust";

        // One shared explanation per tag flag, picked by the tag's name, like the
        // label: card_tag_description_<tag> is <Tag>'s explanation.
        public const string TagDescriptionKeyPrefix = "card_tag_description_";

        public const string KeywordTooltipTitleKey = "card_tag_tooltip_title";

        public const string PassiveDescriptionKey = "card_tag_description_passive";

        /// <summary>
        /// The key is the flag's name in lower case, made culture-independent by ToLowerInvariant,
        /// so it does not change with the player's locale. A flag named FOO reads
        /// card_tag_description_foo.
        /// </summary>
        public static string TagDescriptionKey(CardTagEnum tag)
        {
            return TagDescriptionKeyPrefix + tag.ToString().ToLowerInvariant();
        }

        public static string Compose(CardDefinition definition)
        {
            // Uses the live value. The Tarot count is treated as full, and copy counters are not
            // used.
            return Compose(definition, true, null);
        }

        public static string Compose(CardDefinition definition, int? tarotCharges)
        {
            return Compose(definition, true, tarotCharges);
        }

        /// <summary>
        /// Uses the base value instead of the live one. The Tarot count is treated as full, no copy
        /// counters are written, and no live suffix is added.
        /// </summary>
        public static string ComposeWithBaseValue(CardDefinition definition)
        {
            return Compose(definition, false, null);
        }
        
        // Null tarot charges count as full.
        public static string Compose(CardDefinition definition, int? tarotCharges, CopyState.CardCopyCounters copyCounters)
        {
            return Compose(definition, true, tarotCharges, copyCounters);
        }

        /// <summary>
        /// Every value is bound as a localization global variable, and that binding outlasts this
        /// call. Each compose therefore binds again every variable its text reads before it asks
        /// for the string.
        /// </summary>
        private static string Compose(CardDefinition definition, bool useLiveValue, int? tarotCharges, CopyState.CardCopyCounters copyCounters = null)
        {
            // A Tarot's charge count is bound before the text is composed.
            if (definition.UsesTarotCharges)
            {
                // With no count given, the card reads as fully charged.
                int charges = tarotCharges ?? definition.TarotMaxCharges;

                GlobalManager.LocalizationManager.SetGlobalVariable(TarotChargesVariable, charges);

                // Each Tarot value component binds its variable for the same count
                // as card_charges.
                foreach (ITarotDescriptionValue tarotValue in definition.GetComponents<ITarotDescriptionValue>())
                {
                    // Every value component is bound against the same charges as card_charges, so
                    // the numbers on the card agree with one another.
                    GlobalManager.LocalizationManager.SetGlobalVariable(tarotValue.VariableName, tarotValue.ValueForCharges(charges));
                }
            }

            // The variable values must be bound before the template's tags are
            // expanded: GetLocalizedString only substitutes at replacer expansion,
            // so a value written after the compose is never shown.
            bool hasDescriptionVariable = definition.TryGetDescriptionVariable(useLiveValue, out CardDescriptionVariable descriptionVariable);

            if (hasDescriptionVariable)
            {
                GlobalManager.LocalizationManager.SetGlobalVariable(descriptionVariable.Name, descriptionVariable.Value);
            }

            // ...then the card's parameters.
            SetParameterVariables(definition);

            // The && stops early, so counters are written only for a live value with counters
            // given. They are written after the parameters, so they win over any same-named
            // variable.
            bool countersWritten = useLiveValue && copyCounters != null && WriteCopyValues(definition, copyCounters);

            string description = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(definition.Description);

            // The suffix shows only when a live value was really bound. A card with nothing live,
            // or a base-value compose, never gets it.
            if (useLiveValue && (hasDescriptionVariable || countersWritten) && !string.IsNullOrEmpty(definition.LiveDescriptionSuffix))
            {
                description += "\n<b>" + GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(definition.LiveDescriptionSuffix) + "</b>";
            }

            // Each reached upgrade level's line joins after a line break.
            description += ComposeLevelLines(definition);

            List<string> tagLabels = new List<string>();

            // Flags are walked in Enum.GetValues order, so labels appear in flag order. A flag
            // whose label is empty is left out of the prefix.
            foreach (CardTagEnum tag in Enum.GetValues(typeof(CardTagEnum)))
            {
                if (!definition.CardTag.HasFlag(tag))
                {
                    continue;
                }

                string tagLabel = GlobalLabels.GetTranslatedLabel(tag);

                if (!string.IsNullOrEmpty(tagLabel))
                {
                    tagLabels.Add(tagLabel);
                }
            }

            string exhaustPrefix = definition.Exhaust
                ? FormatExhaustPrefix(GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(ExhaustLabelKey))
                : string.Empty;

            // The Tarot label is styled like the Exhaust one and comes first. The order is Tarot,
            // then Exhaust, then tags, then the description.
            return (definition.Tarot ? FormatExhaustPrefix(GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(TarotLabelKey)) : string.Empty)
                   + exhaustPrefix
                   + FormatTagPrefix(tagLabels)
                   + description;
        }

        // Binds every parameter of a card that can be upgraded, for its
        // description to state the number through it.
        private static void SetParameterVariables(CardDefinition definition)
        {
            // A card with no upgrade levels binds nothing here. Any card_ variable its text reads
            // keeps whatever an earlier compose bound.
            if (definition.MaxUpgradeLevel == 0)
            {
                return;
            }

            foreach (CardParameters.Parameter parameter in CardParameters.OfCard(definition))
            {
                GlobalManager.LocalizationManager.SetGlobalVariable(CardParameters.VariableName(parameter.Name), parameter.Value);
            }
        }

        // One line per reached upgrade level that has one, in level order.
        private static string ComposeLevelLines(CardDefinition definition)
        {
            string lines = string.Empty;

            // Levels run from 1 through ResolvedLevel inclusive. A resolved level of 0 adds
            // nothing, and a missing level or one with no line is skipped.
            for (int level = 1; level <= definition.ResolvedLevel; level++)
            {
                string line = definition.GetUpgradeLevel(level)?.DescriptionLineKey;

                if (!string.IsNullOrEmpty(line))
                {
                    lines += "\n" + GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(line);
                }
            }

            return lines;
        }

        // Counter components are written last so they overwrite any write a
        // description component made to the same variable -- e.g. a tile that
        // also holds a conjuration Tarot's description component.
        private static bool WriteCopyValues(CardDefinition definition, CopyState.CardCopyCounters copyCounters)
        {
            bool written = false;

            // Every component gets its turn, even after one has reported a write. The result is
            // true if any one of them wrote.
            foreach (CopyState.ICardCopyDescriptionValues copyDescriptionValues in definition.GetComponents<CopyState.ICardCopyDescriptionValues>())
            {
                if (copyDescriptionValues.TryWriteCopyValues(copyCounters, (name, value) => GlobalManager.LocalizationManager.SetGlobalVariable(name, value)))
                {
                    written = true;
                }
            }

            return written;
        }

        public static string FormatExhaustPrefix(string exhaustLabel)
        {
            // An empty label gives no prefix at all, not a bare period.
            if (string.IsNullOrEmpty(exhaustLabel))
            {
                return string.Empty;
            }

            // No <color> tags: the prefix takes the shared tag color set on the
            // TMP style itself, so every label and tooltip shows alike.
            return "<b><smallcaps><font=\"CardDescriptionTags\">" + exhaustLabel + ".</font></smallcaps></b> ";
        }

        // Each tag label joined with periods and closed off with a colon.
        public static string FormatTagPrefix(IReadOnlyList<string> tagLabels)
        {
            // Null or empty gives no prefix. ["A", "B"] gives A. B: inside the styled group.
            if (tagLabels == null || tagLabels.Count == 0)
            {
                return string.Empty;
            }

            return "<b><smallcaps><font=\"CardDescriptionTags\">" + string.Join(". ", tagLabels) + "</font></smallcaps></b>: ";
        }

        public static bool HasKeywords(CardDefinition definition)
        {
            // This must match the entries ComposeKeywordExplanations can produce, so that the
            // tooltip and its glossary agree.
            return definition.CardType == CardTypeEnum.PASSIVE || definition.Tarot || definition.Exhaust || definition.CardTag != 0;
        }

        // The tooltip's keyword glossary: one explanation each
        // for Passive, Tarot and Exhaust, then one per tag flag, in flag order.
        public static string ComposeKeywordExplanations(CardDefinition definition)
        {
            LocalizationManager localizationManager = GlobalManager.LocalizationManager;
            List<string> tooltipParts = new List<string>();

            if (definition.CardType == CardTypeEnum.PASSIVE)
            {
                tooltipParts.Add(FormatKeywordExplanation(GlobalLabels.GetTranslatedLabel(CardTypeEnum.PASSIVE),
                    localizationManager.GetLocalizedStringOrDefault(PassiveDescriptionKey)));
            }

            if (definition.Tarot)
            {
                tooltipParts.Add(FormatKeywordExplanation(localizationManager.GetLocalizedStringOrDefault(TarotLabelKey),
                    localizationManager.GetLocalizedStringOrDefault(TarotDescriptionKey)));
            }

            if (definition.Exhaust)
            {
                tooltipParts.Add(FormatKeywordExplanation(localizationManager.GetLocalizedStringOrDefault(ExhaustLabelKey),
                    localizationManager.GetLocalizedStringOrDefault(ExhaustDescriptionKey)));
            }

            // Unlike the text's prefix, a flag whose label is empty still gets an explanation
            // entry.
            foreach (CardTagEnum tag in Enum.GetValues(typeof(CardTagEnum)))
            {
                if (!definition.CardTag.HasFlag(tag))
                {
                    continue;
                }

                tooltipParts.Add(FormatKeywordExplanation(GlobalLabels.GetTranslatedLabel(tag),
                    localizationManager.GetLocalizedStringOrDefault(TagDescriptionKey(tag))));
            }

            // Entries are separated by a blank line. No keywords gives an empty string.
            return string.Join("\n\n", tooltipParts);
        }

        public static string FormatKeywordExplanation(string keywordLabel, string description)
        {
            return "<b>" + keywordLabel + "</b>: " + description;
        }
    }
}
