using System;

namespace Game.Save
{
    /// <summary>
    /// A key and an amount: a resource type, an entity id or an item id, as an int.
    /// </summary>
    [Serializable]
    public class ResourceAmount
    {
        public int Key;
        public int Amount;
    }
}
