using UnityEngine;
using Visual;

namespace Helpers
{
    public static class PositionHelper
    {
        /// <summary>
        /// Stops the object's PositionSmoother, so whoever moves it next is not pulled back.
        /// </summary>
        public static void DisableSmoothPosition(GameObject gameObject)
        {
            if (gameObject.TryGetComponent(out PositionSmoother positionSmoother))
            {
                positionSmoother.DisableSmoothing();
            }
        }
    }
}
