/*
 * Marks a game entity as a door; it adds nothing to GameEntity's data.
 */
using UnityEngine;

namespace GameEntities
{
    public class GameEntityDoor : GameEntity
    {
    }
}
