using System.Collections.Generic;
using Enums;
using Player;
using Sound;
using Managers;
using Telemetry;
using UnityEngine;

namespace Guild.Alchemy
{
    /// <summary>
    /// Owns the recipe catalogue loaded from Resources and the player's known recipes, saves those
    /// by RecipeId and crafts from owned items.
    /// </summary>
    public class AlchemyCraftingLogic : MonoBehaviour
    {
        private const string RecipeResourcesFolder = "Alchemy";

        [SerializeField]
        private SoundCue _craftSuccessCue;

        // The recipes the player can see and craft. The whole panel renders from this list.
        private readonly List<RecipeDefinition> _availableRecipes = new List<RecipeDefinition>();

        // Every recipe that exists, keyed by RecipeId, built from Resources/Alchemy.
        private readonly Dictionary<RecipeId, RecipeDefinition> _recipeIndex = new Dictionary<RecipeId, RecipeDefinition>();

        // One cue per distinct recipe sound, built when that sound is first played.
        private readonly Dictionary<AudioClip, SoundCue> _recipeCues = new Dictionary<AudioClip, SoundCue>();

        /// <summary>
        /// Stays false until the first account load completes and is never reset after that.
        /// </summary>
        private bool _recipesLoaded;

        // Fires whenever the craftable list changes, so a view that is already open can re-render.
        public event System.Action OnAvailableRecipesChanged;
        public IReadOnlyList<RecipeDefinition> AvailableRecipes => _availableRecipes;

        private void Awake()
        {
            // The index is built before subscribing, so the first load callback can already
            // resolve saved ids.
            BuildRecipeIndex();

            AccountData.OnLoaded += OnAccountDataLoaded;
            AccountData.OnBeforeSave += OnAccountDataBeforeSave;
        }

        // Loads every RecipeDefinition under Resources/<RecipeResourcesFolder>.
        // Designers author a recipe by dropping the asset in that folder and giving it an Id.
        private void BuildRecipeIndex()
        {
            _recipeIndex.Clear();

            var loaded = Resources.LoadAll<RecipeDefinition>(RecipeResourcesFolder);
            foreach (RecipeDefinition recipe in loaded)
            {
                // A default id counts as unset. Such an asset can be neither restored nor saved,
                // so it is kept out of the index.
                if (recipe.Id == default)
                {
                    Debug.LogError($"ALCHEMY : Recipe '{recipe.name}' has no RecipeId and was skipped.", recipe);
                    continue;
                }

                // The asset loaded first keeps the id, and any later asset with the same id is
                // left out.
                if (_recipeIndex.TryGetValue(recipe.Id, out RecipeDefinition duplicate))
                {
                    Debug.LogError($"ALCHEMY : Recipes '{duplicate.name}' and '{recipe.name}' share RecipeId {recipe.Id} — ids must be unique.", recipe);
                    continue;
                }

                _recipeIndex[recipe.Id] = recipe;
            }

            // The gap between the two counts is the skipped assets. For example, 12 assets with
            // one missing an id and one duplicate log as 10 out of 12.
            Debug.Log($"ALCHEMY : Loaded {_recipeIndex.Count} recipe definitions out of {loaded.Length} assets in Resources/{RecipeResourcesFolder}");
        }

        /// <summary>
        /// Returns null for an id with no indexed asset, which includes the default id.
        /// </summary>
        public RecipeDefinition GetRecipe(RecipeId recipeId)
        {
            _recipeIndex.TryGetValue(recipeId, out RecipeDefinition recipe);
            return recipe;
        }

        private void OnDestroy()
        {
            AccountData.OnLoaded -= OnAccountDataLoaded;
            AccountData.OnBeforeSave -= OnAccountDataBeforeSave;
        }

        private void OnAccountDataLoaded()
        {
            AccountData account = GlobalManager.GameContext.AccountData;
            // Cleared so that a second load replaces the list instead of merging into it.
            _availableRecipes.Clear();

            if (account.HasUnlockedRecipes)
            {
                // Saved recipes come first in their saved order, then missing defaults in id
                // order. For example, saved [7, 3] with defaults 1 and 3 gives [7, 3, 1].
                RestoreRecipes(account.UnlockedRecipeIds);
            }

            // New content ships as new recipe assets. Add any default recipe the save predates.
            AddMissingDefaultRecipes();

            _recipesLoaded = true;
            // Raised on every load, even if the list ends up the same.
            OnAvailableRecipesChanged?.Invoke();
        }

        // Snapshot, not live reference. AccountData owns its own list — do not hand over _availableRecipes.
        private void OnAccountDataBeforeSave()
        {
            // Before load, _availableRecipes is empty — writing it would erase the save.
            if (!_recipesLoaded)
            {
                return;
            }

            var recipeIds = new List<RecipeId>(_availableRecipes.Count);
            foreach (RecipeDefinition recipe in _availableRecipes)
            {
                // Only a recipe added through AddRecipe(RecipeDefinition) can get here, because
                // indexed recipes always have an id.
                if (recipe.Id == default)
                {
                    Debug.LogError($"ALCHEMY : Recipe '{recipe.name}' has no RecipeId and cannot be saved — assign one on the asset.", this);
                    continue;
                }

                recipeIds.Add(recipe.Id);
            }

            // The saved order is the panel order, so a restore reproduces it.
            GlobalManager.GameContext.AccountData.SetUnlockedRecipeIds(recipeIds);
        }

        // Restores a saved unlocked set. Unknown ids are dropped, not kept.
        private void RestoreRecipes(IReadOnlyList<RecipeId> recipeIds)
        {
            foreach (RecipeId recipeId in recipeIds)
            {
                RecipeDefinition recipe = GetRecipe(recipeId);
                if (recipe == null)
                {
                    Debug.LogWarning($"ALCHEMY : Saved recipe '{recipeId}' has no asset in Resources/{RecipeResourcesFolder} and was dropped.", this);
                    continue;
                }

                // Stops an id that appears twice in the save from showing two rows.
                if (!_availableRecipes.Contains(recipe))
                {
                    _availableRecipes.Add(recipe);
                }
            }
        }

        /// <summary>
        /// Runs after the restore, so defaults the save already holds keep their saved position.
        /// </summary>
        private void AddMissingDefaultRecipes()
        {
            // RecipeId order, ascending — a dictionary does not enumerate in it,
            // so this panel's only order guarantee comes from sorting here explicitly.
            var recipeIds = new List<RecipeId>(_recipeIndex.Keys);
            recipeIds.Sort();

            foreach (RecipeId recipeId in recipeIds)
            {
                RecipeDefinition recipe = _recipeIndex[recipeId];
                if (recipe.AvailableByDefault && !_availableRecipes.Contains(recipe))
                {
                    _availableRecipes.Add(recipe);
                }
            }
        }

        // Shared path for learning a recipe at runtime. A recipe not in _recipeIndex will not survive a reload —
        // put the asset under Resources/<RecipeResourcesFolder> and give it an Id.
        public void AddRecipe(RecipeDefinition recipe)
        {
            // Null and already-known recipes do nothing and raise no change event.
            if (recipe == null || _availableRecipes.Contains(recipe))
            {
                return;
            }

            _availableRecipes.Add(recipe);
            OnAvailableRecipesChanged?.Invoke();
        }

        public void AddRecipe(RecipeId recipeId)
        {
            RecipeDefinition recipe = GetRecipe(recipeId);
            if (recipe == null)
            {
                Debug.LogError($"ALCHEMY : Cannot add recipe {recipeId} — no such recipe in Resources/{RecipeResourcesFolder}.", this);
                return;
            }

            AddRecipe(recipe);
        }

        public bool IsRecipeAvailable(RecipeId recipeId)
        {
            foreach (RecipeDefinition recipe in _availableRecipes)
            {
                if (recipe.Id == recipeId)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetOwnedQuantity(RecipeIngredient ingredient)
        {
            // An ingredient with no item counts as zero owned, so HasIngredient passes only if its
            // Quantity is zero or less.
            if (ingredient.Item == null)
            {
                return 0;
            }

            return GlobalManager.GuildLogic.GetItemQuantity(ingredient.Item.Id);
        }

        /// <summary>
        /// Owning exactly the required amount is enough: 3 owned and 3 needed passes.
        /// </summary>
        public bool HasIngredient(RecipeIngredient ingredient) => GetOwnedQuantity(ingredient) >= ingredient.Quantity;

        public bool CanCraft(RecipeDefinition recipe)
        {
            if (recipe == null || recipe.Outcome.Item == null)
            {
                return false;
            }

            // An outcome that is spendable XP is never craftable.
            if (recipe.Outcome.Item.IsSpendableXp)
            {
                return false;
            }

            foreach (RecipeIngredient ingredient in recipe.Ingredients)
            {
                if (!HasIngredient(ingredient))
                {
                    return false;
                }
            }

            return true;
        }

        // Pays ingredients first, then deposits the outcome. Only a failed payment puts back what it
        // spent; a craft never refunds — keep outcomes terminal.
        public bool TryCraft(RecipeDefinition recipe)
        {
            if (!CanCraft(recipe) || !ConsumeIngredients(recipe))
            {
                return false;
            }

            DepositOutcome(recipe);
            // Logs one craft, the outcome quantity and the XP spent. SpentXp reads recipe data, so
            // running it after consumption does not change the total.
            TelemetryManager.RecordCraft(recipe.Id, 1, recipe.Outcome.Quantity, SpentXp(recipe));
            PlayCraftSuccessSound(recipe);
            return true;
        }

        private void PlayCraftSuccessSound(RecipeDefinition recipe)
        {
            // Recipes without their own audio fall back on the component's default.
            if (recipe.CraftSuccessSound == null)
            {
                SoundPlayer.Play(_craftSuccessCue, this);
                return;
            }

            // The default cue is passed as the template for volume, pitch, debounce and mixer
            // settings. If it is null, the clone keeps SoundCue's own defaults.
            SoundCue recipeCue = ResolveRecipeCue(recipe.CraftSuccessSound, _craftSuccessCue);
            SoundPlayer.Play(recipeCue, this);
        }

        // Recipes are shared assets, so we cue a clone and never touch the shared template. One per sound.
        private SoundCue ResolveRecipeCue(AudioClip recipeClip, SoundCue template)
        {
            // Keyed by clip, so recipes that share a clip also share one cue.
            if (_recipeCues.TryGetValue(recipeClip, out SoundCue cue))
            {
                return cue;
            }

            cue = new SoundCue { Clip = recipeClip };
            if (template != null)
            {
                cue.Volume = template.Volume;
                cue.PitchVariation = template.PitchVariation;
                cue.DebounceSeconds = template.DebounceSeconds;
                cue.AllowDuplicates = template.AllowDuplicates;
                cue.MixerGroup = template.MixerGroup;
            }

            // The cache is never cleared. The template values copied the first time stay for that
            // clip while this component lives.
            _recipeCues[recipeClip] = cue;
            return cue;
        }

        /// <summary>
        /// Adds up the quantities of XP ingredients. For example, XP entries of 5 and 10 give 15.
        /// </summary>
        private static int SpentXp(RecipeDefinition recipe)
        {
            int xp = 0;
            foreach (RecipeIngredient ingredient in recipe.Ingredients)
            {
                if (ingredient.Item != null && ingredient.Item.IsSpendableXp)
                {
                    xp += ingredient.Quantity;
                }
            }
            return xp;
        }

        /// <summary>
        /// Only called after CanCraft passed, which weighs each entry alone, so entries of one item
        /// can still ask for more than the vault holds. A failed spend puts back what was spent and
        /// fails the craft.
        /// </summary>
        private bool ConsumeIngredients(RecipeDefinition recipe)
        {
            var spent = new List<RecipeIngredient>();
            foreach (RecipeIngredient ingredient in recipe.Ingredients)
            {
                // An entry with no item passed CanCraft with nothing to pay.
                if (ingredient.Item == null)
                {
                    continue;
                }

                if (!GlobalManager.GuildLogic.SpendItem(ingredient.Item.Id, ingredient.Quantity))
                {
                    Debug.LogError($"ALCHEMY : Failed to spend {ingredient.Quantity}x {ingredient.Item.name} while crafting {recipe.name}.", this);
                    foreach (RecipeIngredient paid in spent)
                    {
                        GlobalManager.GuildLogic.RefundItem(paid.Item.Id, paid.Quantity);
                    }
                    return false;
                }
                spent.Add(ingredient);
            }
            return true;
        }

        private void DepositOutcome(RecipeDefinition recipe)
        {
            GlobalManager.GuildLogic.AddItem(recipe.Outcome.Item.Id, recipe.Outcome.Quantity);
        }
    }
}
