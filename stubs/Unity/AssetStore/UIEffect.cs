// Stand-in of the UIEffect asset's UIEffect component (state only) for this game's console player.
using UnityEngine;

namespace Coffee.UIEffects
{
    public class UIEffect : UnityEngine.EventSystems.UIBehaviour
    {
        [SerializeField] private float m_TransitionRate;
        [SerializeField] private float m_TransitionRotation;

        public float transitionRate { get => m_TransitionRate; set => m_TransitionRate = Mathf.Clamp01(value); }
        public float transitionRotation { get => m_TransitionRotation; set => m_TransitionRotation = value; }
    }
}
