using UnityEngine;

namespace Visual.GameEntities
{
    /// <summary>
    /// Visual of a creature: plays its named animations.
    /// </summary>
    public class GameEntityVisualControllerCreature : GameEntityVisualController
    {
        private string _currentAnimation = "Idle";

        /// <summary>The animation played last.</summary>
        public string CurrentAnimation => _currentAnimation;

        public void PlayAnimation(string animationName)
        {
            _currentAnimation = animationName;
        }
    }
}
