using UnityEngine;

namespace Visual.GameEntities
{
    /// <summary>
    /// Visual of a creature: plays its named animations.
    /// </summary>
    public class GameEntityVisualControllerCreature : GameEntityVisualController
    {
        /// <summary>The animation played last.</summary>
        private string _currentAnimation = "Idle";

        public void PlayAnimation(string animationName)
        {
            _currentAnimation = animationName;
        }
    }
}
