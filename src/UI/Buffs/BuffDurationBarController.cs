/*
 * Draws a centred row of bubbles, one per turn, under this transform. Each SetTurnStatus call
 * destroys the previous bubbles and clones new ones from the template, with spent turns faded.
 */
using System.Collections.Generic;
using Buffs.BuffBehaviours;
using UnityEngine;

namespace UI.Buffs
{
    /// <summary>
    ///     Controller for displaying buff duration bars.
    ///     Instantiates round UI elements representing remaining and total turns.
    /// </summary>
    public class BuffDurationBarController : MonoBehaviour
    {
        [SerializeField] private float _spacing = 6f;
        [SerializeField] private float _passedAlpha = 0.3f;
        [SerializeField] private GameObject _roundBubbleReference;

        private readonly List<GameObject> _spawnedBubbles = new();

        public void SetTurnStatus(int totalTurns, int turnsRemaining)
        {
            // Returns before clearing, so on bad input the bubbles already shown stay as they
            // were.
            if (totalTurns <= 0 || _roundBubbleReference == null)
                return;

            // Clamp remaining to valid range
            turnsRemaining = Mathf.Clamp(turnsRemaining, 0, totalTurns);

            ClearBubbles();

            Transform parent = transform;
            RectTransform bubbleRect = _roundBubbleReference.GetComponent<RectTransform>();
            float bubbleWidth = bubbleRect.rect.width;
            // Centres the row on x = 0. For example, 3 turns of width 20 with spacing 6 span 72,
            // so startX = -36 + 10 = -26, and the bubbles sit at -26, 0 and 26.
            float startX = -(totalTurns * bubbleWidth + (totalTurns - 1) * _spacing) / 2f + bubbleWidth / 2;

            for (int i = 0; i < totalTurns; i++)
            {
                GameObject bubble = Instantiate(_roundBubbleReference, parent);
                // A clone copies the template's active state, so a hidden template still yields
                // visible bubbles.
                bubble.SetActive(true);

                RectTransform rect = bubble.GetComponent<RectTransform>();
                rect.anchoredPosition = new Vector2(startX + i * (bubbleWidth + _spacing), 0f);

                // Set alpha: passed turns (from the left) are faded
                bool isRemaining = i >= totalTurns - turnsRemaining;
                // Spent turns fill from the left. With 5 total and 2 remaining, indices 0 to 2
                // fade and 3 and 4 stay opaque.
                SetBubbleAlpha(bubble, isRemaining ? 1f : _passedAlpha);

                _spawnedBubbles.Add(bubble);
            }
        }

        private void SetBubbleAlpha(GameObject bubble, float alpha)
        {
            CanvasGroup canvasGroup = bubble.GetComponent<CanvasGroup>();
            if (canvasGroup == null) canvasGroup = bubble.AddComponent<CanvasGroup>();
            canvasGroup.alpha = alpha;
        }

        private void ClearBubbles()
        {
            // Skips entries that were already destroyed elsewhere.
            foreach (GameObject bubble in _spawnedBubbles)
                if (bubble != null)
                    Destroy(bubble);
            _spawnedBubbles.Clear();
        }
    }
}
