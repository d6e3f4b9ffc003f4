namespace Visual
{
    /// <summary>
    /// Maps an AnimationEnum to the animation state name of the entity's animator.
    /// </summary>
    public static class AnimationNames
    {
        public static string GetAnimationName(AnimationEnum animation)
        {
            switch (animation)
            {
                case AnimationEnum.ATTACK:
                    return "Attack";
                case AnimationEnum.HIT:
                    return "Hit";
                case AnimationEnum.DEATH:
                    return "Death";
                default:
                    return "Idle";
            }
        }
    }
}
