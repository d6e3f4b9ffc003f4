using Enums;
using GameEntities;
using UnityEngine;

namespace Game.Objective
{
    /// <summary>
    /// Ends encounters of one entity id, e.g. defeats a boss or opens a chest.
    /// </summary>
    public class GameObjectiveEncounter : GameObjectiveEncounterBase
    {
        [SerializeField] private GameEntityId _entityId;

        public override bool Matches(GameEntity gameEntity)
        {
            return gameEntity.ID == _entityId;
        }
    }
}
