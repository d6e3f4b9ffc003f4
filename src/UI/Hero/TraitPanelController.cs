/*
 * Writes a hero's traits into one text, each line made of the localized name, ": " and the
 * localized description. An empty trait set clears the text.
 */
using System.Text;
using Heroes;
using Managers;
using TMPro;
using UnityEngine;

namespace UI.Hero
{
    /// <summary>
    /// Lists a hero's traits, one "Name: description" line each.
    /// </summary>
    public class TraitPanelController : MonoBehaviour
    {
        [SerializeField] private TMP_Text _traitsText;

        public void SetTraits(TraitSet traitSet)
        {
            var builder = new StringBuilder();
            foreach (TraitSet.Trait trait in traitSet.Traits)
            {
                // The newline goes before every line but the first, so the text never ends with a
                // newline.
                if (builder.Length > 0)
                {
                    builder.Append('\n');
                }
                builder.Append(GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(trait.NameKey))
                    .Append(": ")
                    .Append(GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(trait.DescriptionKey));
            }
            _traitsText.text = builder.ToString();
        }
    }
}
