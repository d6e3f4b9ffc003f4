/*
 * Plays a named animation on the parent's creature visual controller, which is found through the
 * parent's GameEntity and its renderer object.
 */
using GameEntities;
using UnityEngine;
using Visual;
using Visual.GameEntities;

namespace GameEvents.EventStates
{
    public class GameEventStatePlayAnimation : GameEventAction
    {
        [SerializeField]
        private AnimationEnum _animationName;

        public override void Execute(GameObject parentGameObject)
        {
            // A missing GameEntity or a missing visual controller only logs a warning, and nothing
            // plays.
            if (!parentGameObject.TryGetComponent(out GameEntity gameEntity))
            {
                Debug.LogWarning($"GameEntity component not found on GameObject: {parentGameObject.name}");
                return;
            }

            if (!gameEntity.RendererObject.TryGetComponent(out GameEntityVisualControllerCreature visualController))
            {
                Debug.LogWarning($"GameEntityVisualControllerCreature component not found on GameObject: {gameEntity.gameObject.name}");
                return;
            }

            // The enum value is turned into the animation's name string before playing.
            visualController.PlayAnimation(AnimationNames.GetAnimationName(_animationName));
        }
    }
}
