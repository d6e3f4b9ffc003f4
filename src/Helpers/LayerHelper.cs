using UnityEngine;

namespace Helpers
{
    public static class LayerHelper
    {
        private const string CardTableLayerName = "CardTable";

        /// <summary>
        /// Puts the object and its children on the card table's layer.
        /// </summary>
        public static void MoveToCardTable(GameObject gameObject)
        {
            SetLayerRecursively(gameObject, LayerMask.NameToLayer(CardTableLayerName));
        }

        public static void SetLayerRecursively(GameObject gameObject, int layer)
        {
            foreach (Transform child in gameObject.GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.layer = layer;
            }
        }
    }
}
