using UnityEngine;

namespace Visual
{
    /// <summary>
    /// Shows a highlight over its owner, e.g. a card the pointer rests on.
    /// </summary>
    public class GenericHighlight : MonoBehaviour
    {
    }
}
