// Stand-in of the Highlight Plus asset's HighlightEffect (state only) for this game's console player.
using UnityEngine;

namespace HighlightPlus
{
    public class HighlightEffect : MonoBehaviour
    {
        [SerializeField] private bool _highlighted;

        public bool highlighted { get => _highlighted; set => _highlighted = value; }
    }
}
