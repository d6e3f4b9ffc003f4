/*
 * Builds a preview copy of a sprout prefab under an anchor, shown at its final stage and
 * optionally drawn with a single material.
 */
using UnityEngine;

namespace Sprouts
{
    /// <summary>
    /// The see-through preview of a sprout at a free spot while a sprout card picks where to plant.
    /// </summary>
    public static class SproutGhost
    {
        public static GameObject Create(Transform anchor, GameObject entityPrefab, int maxStage, Material material)
        {
            if (anchor == null || entityPrefab == null)
            {
                // Without an anchor or a prefab no ghost is made, and the caller gets null.
                return null;
            }
            GameObject ghost = Object.Instantiate(entityPrefab, anchor);
            ghost.name = "Ghost" + entityPrefab.name;
            ghost.transform.localPosition = Vector3.zero;
            SproutGrowthVisual visual = ghost.GetComponentInChildren<SproutGrowthVisual>(true);
            if (visual != null)
            {
                // Set to maxStage of maxStage so the preview shows the fully grown sprout.
                visual.SetStage(maxStage, maxStage, false, false);
            }
            if (material != null)
            {
                foreach (Renderer renderer in ghost.GetComponentsInChildren<Renderer>(true))
                {
                    // Every renderer, inactive ones included, gets the same material.
                    renderer.sharedMaterial = material;
                }
            }
            return ghost;
        }
    }
}
