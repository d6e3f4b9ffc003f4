/*
 * Drives the alchemy page from an AlchemyCraftingLogic. Each serialized row pairs a recipe with a
 * scene button. Refresh shows a button only while its recipe is available and rewrites its label.
 * It runs on enable and whenever the logic reports a change in the available recipes. Craft passes
 * the recipe to TryCraft and only logs when that call fails.
 */
using System;
using System.Collections.Generic;
using Guild.Alchemy;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Guild
{
    /// <summary>
    /// The alchemy page: one craft button per recipe, shown while the recipe is known and labelled with its
    /// ingredients and outcome.
    /// </summary>
    public class AlchemyPageController : MonoBehaviour
    {
        [Serializable]
        public struct RecipeRow
        {
            public RecipeDefinition Recipe;
            public Button Button;
        }

        [SerializeField] private AlchemyCraftingLogic _alchemy;
        [SerializeField] private List<RecipeRow> _rows = new List<RecipeRow>();

        private void OnEnable()
        {
            // Subscribed here and removed in OnDisable, so a hidden page does not refresh and the
            // handler is never added twice.
            _alchemy.OnAvailableRecipesChanged += Refresh;
            Refresh();
        }

        private void OnDisable()
        {
            _alchemy.OnAvailableRecipesChanged -= Refresh;
        }

        public void Craft(RecipeDefinition recipe)
        {
            if (!_alchemy.TryCraft(recipe))
            {
                Debug.Log($"ALCHEMY : {recipe.Id} cannot be crafted, the vault lacks its ingredients.");
            }
        }

        private void Refresh()
        {
            foreach (RecipeRow row in _rows)
            {
                row.Button.gameObject.SetActive(_alchemy.IsRecipeAvailable(row.Recipe.Id));
                // The label is rewritten for hidden buttons too. The true argument lets
                // GetComponentInChildren find the text even on an inactive child.
                row.Button.GetComponentInChildren<TMP_Text>(true).text = Label(row.Recipe);
            }
        }

        /// <summary>"Red crystal dust: 2 Red crystals -> 1 Red crystal dust".</summary>
        private static string Label(RecipeDefinition recipe)
        {
            var parts = new List<string>();
            foreach (RecipeIngredient ingredient in recipe.Ingredients)
            {
                parts.Add(ingredient.Quantity + " " + Localize(ingredient.Item.GameEntityReference.Name));
            }
            // Ingredients are joined with " + ", so a recipe with a single ingredient gets no plus
            // sign.
            return Localize(recipe.NameKey) + ": " + string.Join(" + ", parts)
                   + " -> " + recipe.Outcome.Quantity + " " + Localize(recipe.Outcome.Item.GameEntityReference.Name);
        }

        private static string Localize(string key) => GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(key);
    }
}
