/*
 * Recipe identifiers grouped by thousands: 1000s for dusts and powders, 2000 for the waygate
 * stone, 3000s for stones, 4000s for passe-partouts.
 */
namespace Enums
{
    public enum RecipeId
    {
        RECIPE_NONE = 0,
        RECIPE_RED_CRYSTAL_DUST = 1000,
        RECIPE_GEM_POWDER = 1001,
        RECIPE_AZURE_CRYSTAL_DUST = 1002,
        RECIPE_WAYGATE_STONE = 2000,
        RECIPE_LIFESTONE = 3000,
        RECIPE_ACTIONSTONE = 3001,
        RECIPE_IRON_PASSE_PARTOUT = 4000,
        RECIPE_SILVER_PASSE_PARTOUT = 4001,
        RECIPE_GOLDEN_PASSE_PARTOUT = 4002
    } 
}
