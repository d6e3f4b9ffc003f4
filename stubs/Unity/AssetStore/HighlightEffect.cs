// Stand-in of the Highlight Plus asset's HighlightEffect (state only) for this game's console player.
using UnityEngine;

namespace HighlightPlus
{
    public class HighlightEffect : MonoBehaviour
    {
        [SerializeField] private bool m_Highlighted;

        public bool highlighted { get => m_Highlighted; set => m_Highlighted = value; }
    }
}
