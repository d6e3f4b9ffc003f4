using System.Collections.Generic;
using Enums;
using UnityEngine;

namespace Guild.Alchemy
{
    /// <summary>
    /// Indexed only if the asset sits under Resources/Alchemy and has a non-default Id, and ids
    /// must be unique.
    /// </summary>
    [CreateAssetMenu(menuName = "DcgAssets/Recipe")]
    public class RecipeDefinition : ScriptableObject
    {
        public RecipeId Id;

        // Exactly one. Multi-output content is decomposed into one definition per output.
        public RecipeIngredient Outcome;

        public string NameKey;
        public string DescriptionKey;
        public List<RecipeIngredient> Ingredients = new List<RecipeIngredient>();
        public float CraftTimeSeconds;

        // Null falls back on the crafting logic's default cue.
        public AudioClip CraftSuccessSound;

        // False = learned in play and unlocked by AlchemyCraftingLogic.AddRecipe().
        public bool AvailableByDefault;
    }
}
