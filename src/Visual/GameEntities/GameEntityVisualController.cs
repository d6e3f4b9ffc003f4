using UnityEngine;

namespace Visual.GameEntities
{
    /// <summary>
    /// Visual part of a game entity, sitting on its renderer object.
    /// </summary>
    public class GameEntityVisualController : MonoBehaviour
    {
    }
}
