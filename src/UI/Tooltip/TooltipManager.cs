using UnityEngine;

namespace UI.Tooltip
{
    /// <summary>
    /// Finds the scene's tooltip controller of a kind, and holds the hover delay every trigger waits.
    /// </summary>
    public static class TooltipManager
    {
        /// <summary>
        /// Seconds the pointer rests on a trigger before its tooltip opens, on unscaled time.
        /// </summary>
        public static float HoverDelay = 0.5f;

        /// <returns>The scene's controller of that kind, inactive ones included; null when none.</returns>
        public static TooltipController GetTooltipController(TooltipType type)
        {
            foreach (TooltipController controller in Object.FindObjectsByType<TooltipController>(FindObjectsInactive.Include))
            {
                if (controller.Type == type)
                {
                    return controller;
                }
            }
            return null;
        }
    }
}
