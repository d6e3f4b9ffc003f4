namespace Buffs.BuffBehaviours
{

    // Jammed target cannot activate actives.
    public class BuffBehaviourJam : BuffBehaviour
    {
        /// <summary>
        /// Always true, whatever the buff's amount or duration.
        /// </summary>
        public override bool PreventsTrigger => true;
    }
}
