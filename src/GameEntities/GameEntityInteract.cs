/*
 * Marks a game entity as interactable; it adds nothing to GameEntity's data.
 */
using UnityEngine;

namespace GameEntities
{
    public class GameEntityInteract : GameEntity
    {

    }
}
