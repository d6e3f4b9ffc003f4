/*
 * Fills a hero detail panel from one HeroDefinition: localized name and description, base HP,
 * maximum action points, hand size, background avatar and trait set. Each display reference is
 * optional and skipped when unassigned, but heroDefinition itself must not be null. Name and
 * description are localization keys resolved through the LocalizationManager, and traits are
 * handed to the trait panel as a whole.
 */
using Heroes;
using Managers;
using Stats;
using TMPro;
using UnityEngine;

namespace UI.Hero
{
    public class HeroDetailController : MonoBehaviour
    {
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _descriptionText;
        [SerializeField] private TMP_Text _hpValueText;
        [SerializeField] private TMP_Text _apValueText;
        [SerializeField] private TMP_Text _handSizeValueText;
        [SerializeField] private BackgroundManager _backgroundManager;
        [SerializeField] private TraitPanelController _traitPanelController;

        public void SetHeroDetails(HeroDefinition heroDefinition)
        {
            if (_nameText != null)
            {
                _nameText.text = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(heroDefinition.NameLabel);
            }

            if (_descriptionText != null)
            {
                _descriptionText.text = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(heroDefinition.DescriptionLabel);
            }

            if (_hpValueText != null)
            {
                // HP shows the HP_BASE stat and AP shows ACTION_POINT_MAX, both read from the
                // hero's stats definition.
                _hpValueText.text = heroDefinition.HeroStatsDefinition.GetStatValue(StatID.HP_BASE).ToString();
            }

            if (_apValueText != null)
            {
                _apValueText.text = heroDefinition.HeroStatsDefinition.GetStatValue(StatID.ACTION_POINT_MAX).ToString();
            }

            if (_handSizeValueText != null)
            {
                _handSizeValueText.text = heroDefinition.HeroCardHandSize.ToString();
            }

            if (_backgroundManager != null)
            {
                _backgroundManager.SetBackground(heroDefinition.Avatar);
            }

            if (_traitPanelController != null)
            {
                _traitPanelController.SetTraits(heroDefinition.TraitSet);
            }
        }
    }
}
