using System.Collections.Generic;
using Enums;

namespace Game
{
    /// <summary>
    /// What a run did, added to the account totals when it ends.
    /// </summary>
    public class GameMetrics
    {
        public Dictionary<GameEntityId, int> InteractedEntitiesByEntityId = new Dictionary<GameEntityId, int>();
        public int TotalTilePlaced;
        public int TotalExploredTiles;

        public void AddInteractedEntity(GameEntityId entityId)
        {
            InteractedEntitiesByEntityId.TryGetValue(entityId, out int count);
            InteractedEntitiesByEntityId[entityId] = count + 1;
        }

        public void AddExploredTiles(int count)
        {
            TotalExploredTiles += count;
        }
    }
}
