using System;
using Cards;
using Cards.Progression;
using DG.Tweening;
using Managers;
using UI.Positioning;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Hero
{
    /// <summary>
    /// Where and how hovering a card draws its tarot (card generator), set per roster in the inspector.
    /// </summary>
    [Serializable]
    public class CardTarotPreviewPlacement
    {
        /// <summary>
        /// Seconds between the pointer entering the card and the tarot appearing, on unscaled time.
        /// 0: at once. Ignored when <see cref="UseTooltipDelay"/> is on.
        /// </summary>
        [Tooltip("Seconds between the pointer entering the card and the tarot appearing, on unscaled time. "
            + "0: at once. Ignored when Use Tooltip Delay is on.")]
        [Min(0.0f)]
        public float Delay = 0.0f;

        /// <summary>
        /// Wait the tooltips' hover delay (<see cref="TooltipManager"/>), so the tarot appears together
        /// with the keyword pop-up.
        /// </summary>
        [Tooltip("Wait the tooltips' hover delay (TooltipManager), so the tarot appears together "
            + "with the keyword pop-up.")]
        public bool UseTooltipDelay = false;

        /// <summary>
        /// Seconds actually waited: the tooltips' hover delay when <see cref="UseTooltipDelay"/> is on,
        /// the own delay otherwise.
        /// </summary>
        public float EffectiveDelay => UseTooltipDelay ? TooltipManager.HoverDelay : Delay;

        /// <summary>
        /// Side of the hovered card the tarot is drawn on. Turned to the opposite side when it would
        /// leave the screen.
        /// </summary>
        [Tooltip("Side of the hovered card the tarot is drawn on. Turned to the opposite side when it would "
            + "leave the screen.")]
        public UIPositioningSide Side = UIPositioningSide.Right;

        /// <summary>
        /// Gap between the hovered card and the tarot, in the card's own units (as if it were drawn at scale 1).
        /// </summary>
        [Tooltip("Gap between the hovered card and the tarot, in the card's own units (as if it were drawn at scale 1).")]
        public float Distance = 20.0f;

        /// <summary>
        /// The tarot's size relative to the hovered card: 1 is the same size.
        /// </summary>
        [Tooltip("The tarot's size relative to the hovered card: 1 is the same size.")]
        [Min(0.05f)]
        public float Scale = 1.0f;

        /// <summary>
        /// Nudge applied after placement, in the card's own units.
        /// </summary>
        [Tooltip("Nudge applied after placement, in the card's own units.")]
        public Vector2 Offset = Vector2.zero;

        /// <summary>
        /// Gap between two tarots when a card generates more than one, in the card's own units.
        /// </summary>
        [Tooltip("Gap between two tarots when a card generates more than one, in the card's own units.")]
        public float Spacing = 10.0f;

        /// <summary>
        /// Seconds to fade in, on unscaled time. 0: at once.
        /// </summary>
        [Tooltip("Seconds to fade in, on unscaled time. 0: at once.")]
        [Min(0.0f)]
        public float FadeSeconds = 0.10f;
    }
}
