/*
 * Builds a display-only row of Tarot cards beside an anchor rect and fades it in, optionally after
 * a realtime delay. Create builds the host object and hands it the card prefab and a placement
 * callback. Show collects the Tarots, resets any earlier display, then either shows at once or
 * schedules ShowAfterDelay. ShowNow grows a reusable card pool, fills it, scales the cards to the
 * anchor, tries the preferred side and then the opposite one, and shifts the row back inside the
 * root canvas. Show records an owner and Hide ignores any other owner, while VisibleOwner and
 * Changed report whose cards are actually on screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cards;
using Cards.Tarots;
using DG.Tweening;
using UI.Positioning;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UI.Hero
{
    /// <summary>
    /// Shows the Tarot cards a card can produce, placed beside an anchor and kept inside the canvas.
    /// </summary>
    public class CardTarotPreview : MonoBehaviour
    {
        /// <summary>
        /// Pool of card copies. It only grows, and cards beyond the current Tarot count are kept
        /// but deactivated.
        /// </summary>
        private readonly List<CardUI> _cards = new List<CardUI>();
        /// <summary>
        /// Scratch buffer for GetWorldCorners, shared by every instance. Each use reads the corners
        /// it needs before the next call overwrites them.
        /// </summary>
        private static readonly Vector3[] _corners = new Vector3[4];

        private CardUI _cardPrefab;
        private Func<CardTarotPreviewPlacement> _placement;
        private CanvasGroup _group;
        /// <summary>
        /// Caller of the latest Show, set even while the display is still delayed. HideNow clears
        /// it.
        /// </summary>
        private Object _owner;
        /// <summary>
        /// The running delayed show, or null.
        /// </summary>
        private Coroutine _pendingShow;

        public event Action Changed;

        /// <summary>
        /// Owner whose cards are on screen now. Unlike _owner, it stays null until ShowNow has run.
        /// </summary>
        public Object VisibleOwner { get; private set; }

        /// <summary>
        /// The host is a zero-size rect centred on the parent and on the parent's layer. Its
        /// CanvasGroup neither blocks raycasts nor takes input, so the panel never steals hover
        /// from what lies under it, and it starts at alpha 0.
        /// </summary>
        public static CardTarotPreview Create(Transform parent, CardUI cardPrefab, Func<CardTarotPreviewPlacement> placement)
        {
            GameObject host = new GameObject("TarotPreview", typeof(RectTransform), typeof(CanvasGroup));
            host.layer = parent.gameObject.layer;
            RectTransform rect = (RectTransform)host.transform;
            rect.SetParent(parent, false);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = Vector2.zero;

            CanvasGroup group = host.GetComponent<CanvasGroup>();
            group.blocksRaycasts = false;
            group.interactable = false;

            CardTarotPreview preview = host.AddComponent<CardTarotPreview>();
            preview._cardPrefab = cardPrefab;
            preview._placement = placement;
            preview._group = group;
            group.alpha = 0f;
            return preview;
        }

        public void Show(Object owner, CardDefinition card, RectTransform anchor)
        {
            List<CardDefinition> tarots = TarotProducers.Collect(card);
            // No Tarots, no anchor or no prefab all end in a full hide, so an earlier owner's
            // preview doesn't stay up.
            if (tarots.Count == 0 || anchor == null || _cardPrefab == null)
            {
                HideNow();
                return;
            }

            // Hiding first stops any pending delayed show and clears visible cards. The owner is
            // set after this because HideNow resets it.
            HideNow();
            _owner = owner;

            // With no callback, or one returning null, default placement values are used.
            CardTarotPreviewPlacement placement = _placement?.Invoke() ?? new CardTarotPreviewPlacement();
            // When the component is inactive or disabled, the delay is skipped and the cards show
            // immediately.
            if (placement.EffectiveDelay > 0f && isActiveAndEnabled)
            {
                _pendingShow = StartCoroutine(ShowAfterDelay(tarots, anchor, placement));
                return;
            }

            ShowNow(tarots, anchor, placement);
        }

        public void Hide(Object owner)
        {
            // Only the owner of the latest Show can hide it, so a late exit from an older card
            // can't close a preview a newer card opened.
            if (owner != _owner)
            {
                return;
            }

            HideNow();
        }

        public void HideNow()
        {
            _owner = null;
            StopPendingShow();
            if (_group != null)
            {
                // DOKill(false) stops the fade without completing it, so the alpha set next is the
                // one that stays.
                _group.DOKill(false);
                _group.alpha = 0f;
            }

            foreach (CardUI card in _cards)
            {
                if (card != null && card.gameObject.activeSelf)
                {
                    card.gameObject.SetActive(false);
                }
            }

            SetVisibleOwner(null);
        }

        private void SetVisibleOwner(Object owner)
        {
            if (VisibleOwner == owner)
            {
                return;
            }

            VisibleOwner = owner;
            Changed?.Invoke();
        }

        private void OnDisable()
        {
            // Resets owner, pending show, fade and cards, so the panel is hidden when it becomes
            // active again.
            HideNow();
        }

        private void StopPendingShow()
        {
            if (_pendingShow != null)
            {
                StopCoroutine(_pendingShow);
            }

            _pendingShow = null;
        }

        private IEnumerator ShowAfterDelay(List<CardDefinition> tarots, RectTransform anchor, CardTarotPreviewPlacement placement)
        {
            // A realtime wait runs the same whatever timeScale is.
            yield return new WaitForSecondsRealtime(placement.EffectiveDelay);
            // Cleared first so a later StopPendingShow doesn't try to stop this finished
            // coroutine.
            _pendingShow = null;
            // The anchor may have been destroyed or hidden during the wait, and then nothing is
            // shown.
            if (anchor != null && anchor.gameObject.activeInHierarchy)
            {
                ShowNow(tarots, anchor, placement);
            }
        }

        private void ShowNow(List<CardDefinition> tarots, RectTransform anchor, CardTarotPreviewPlacement placement)
        {
            // Moving to the end of the sibling list draws the panel over the other children of its
            // parent.
            transform.SetAsLastSibling();
            EnsureCards(tarots.Count);
            for (int i = 0; i < _cards.Count; i++)
            {
                bool visible = i < tarots.Count;
                _cards[i].gameObject.SetActive(visible);
                if (visible)
                {
                    // Tarot copies don't explain keywords, and SetupForDisplay detaches them from
                    // deck count events.
                    _cards[i].SetupForDisplay(tarots[i], explainsKeywords: false);
                }
            }

            Place(anchor, tarots.Count, placement);
            _group.DOKill(false);
            if (placement.FadeSeconds > 0f)
            {
                _group.alpha = 0f;
                // SetUpdate(true) runs the fade on unscaled time, like the delay.
                _group.DOFade(1f, placement.FadeSeconds).SetEase(Ease.OutQuad).SetUpdate(true);
            }
            else
            {
                _group.alpha = 1f;
            }

            SetVisibleOwner(_owner);
        }

        private void EnsureCards(int count)
        {
            while (_cards.Count < count)
            {
                CardUI card = Instantiate(_cardPrefab, transform);
                card.name = $"Tarot_{_cards.Count}";
                RectTransform rect = (RectTransform)card.transform;
                rect.pivot = new Vector2(0.5f, 0.5f);
                rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
                // The copied card can keep its gameplay hover behaviour; this panel is display-only.
                foreach (CardUIHandler handler in card.GetComponentsInChildren<CardUIHandler>(true))
                {
                    handler.enabled = false;
                }
                _cards.Add(card);
            }
        }

        private void Place(RectTransform anchor, int count, CardTarotPreviewPlacement placement)
        {
            // Clamped to at least 0.05 so a zero or negative setting can't collapse the cards.
            float targetScale = Mathf.Max(0.05f, placement.Scale);
            Vector3 parentScale = transform.lossyScale;
            Vector3 targetLossyScale = anchor.lossyScale * targetScale;
            for (int i = 0; i < count; i++)
            {
                // Local scale makes each card's world scale equal the anchor's times targetScale.
                // With anchor lossy scale 2, Scale 0.5 and panel lossy scale 0.5, the local scale
                // is 2 * 0.5 / 0.5 = 2. A zero panel axis falls back to 1.
                _cards[i].transform.localScale = new Vector3(
                    parentScale.x != 0f ? targetLossyScale.x / parentScale.x : 1f,
                    parentScale.y != 0f ? targetLossyScale.y / parentScale.y : 1f,
                    1f);
            }

            PlaceOnSide(anchor, count, placement, placement.Side, targetScale);
            // If the preferred side sticks out of the canvas, the opposite side is tried and kept
            // unless it overflows more, so a tie goes to the opposite side.
            float overflow = Overflow(count);
            if (overflow > 0f)
            {
                UIPositioningSide opposite = Opposite(placement.Side);
                PlaceOnSide(anchor, count, placement, opposite, targetScale);
                if (Overflow(count) > overflow)
                {
                    PlaceOnSide(anchor, count, placement, placement.Side, targetScale);
                }
            }

            // Whichever side won, the row is then shifted as one block to cover any remaining
            // overflow.
            KeepInsideCanvas(count);
        }

        private void PlaceOnSide(
            RectTransform anchor,
            int count,
            CardTarotPreviewPlacement placement,
            UIPositioningSide side,
            float scale)
        {
            Rect anchorRect = anchor.rect;
            for (int i = 0; i < count; i++)
            {
                RectTransform card = (RectTransform)_cards[i].transform;
                // The cards' world scale is the anchor's times scale, so rect size times scale is
                // the card's size in the anchor's local units, where localPoint lives.
                Vector2 size = card.rect.size * scale;
                float xStep = size.x + placement.Spacing;
                float yStep = size.y + placement.Spacing;
                // Card i sits Distance past the anchor edge plus half its size, then i steps of
                // size plus Spacing further out, centred on the anchor on the other axis. On the
                // right, with xMax 100, Distance 20, scaled width 100 and Spacing 10, the centres
                // fall at x 170, 280 and 390. Unlisted sides are treated as Right.
                Vector2 localPoint = side switch
                {
                    UIPositioningSide.Left => new Vector2(anchorRect.xMin - placement.Distance - size.x * 0.5f - i * xStep, anchorRect.center.y),
                    UIPositioningSide.Top => new Vector2(anchorRect.center.x, anchorRect.yMax + placement.Distance + size.y * 0.5f + i * yStep),
                    UIPositioningSide.Bottom => new Vector2(anchorRect.center.x, anchorRect.yMin - placement.Distance - size.y * 0.5f - i * yStep),
                    _ => new Vector2(anchorRect.xMax + placement.Distance + size.x * 0.5f + i * xStep, anchorRect.center.y),
                };
                // Offset is added in anchor space before conversion, so it scales and rotates with
                // the anchor.
                _cards[i].transform.position = anchor.TransformPoint(localPoint + placement.Offset);
            }
        }

        /// <summary>
        /// Any value other than Left, Right or Top, Bottom included, maps to Top.
        /// </summary>
        private static UIPositioningSide Opposite(UIPositioningSide side) => side switch
        {
            UIPositioningSide.Left => UIPositioningSide.Right,
            UIPositioningSide.Right => UIPositioningSide.Left,
            UIPositioningSide.Top => UIPositioningSide.Bottom,
            _ => UIPositioningSide.Top,
        };

        /// <summary>
        /// Sums, in world units, how far the cards extend past each of the four root-canvas edges,
        /// and returns 0 when no bounds are found. A row 30 past the right edge and 10 past the
        /// bottom gives 40.
        /// </summary>
        private float Overflow(int count)
        {
            if (!TryGetBounds(count, out Vector2 min, out Vector2 max, out Vector2 canvasMin, out Vector2 canvasMax))
            {
                return 0f;
            }
            return Mathf.Max(0f, canvasMin.x - min.x) + Mathf.Max(0f, max.x - canvasMax.x)
                + Mathf.Max(0f, canvasMin.y - min.y) + Mathf.Max(0f, max.y - canvasMax.y);
        }

        /// <summary>
        /// Moves every shown card by one shared vector, so the spacing between cards is kept.
        /// </summary>
        private void KeepInsideCanvas(int count)
        {
            if (!TryGetBounds(count, out Vector2 min, out Vector2 max, out Vector2 canvasMin, out Vector2 canvasMax))
            {
                return;
            }

            Vector3 shift = Vector3.zero;
            // On each axis the low edge wins, so a row wider than the canvas is aligned to its
            // left edge and one taller than it to its bottom edge.
            if (min.x < canvasMin.x)
            {
                shift.x = canvasMin.x - min.x;
            }
            else if (max.x > canvasMax.x)
            {
                shift.x = canvasMax.x - max.x;
            }
            if (min.y < canvasMin.y)
            {
                shift.y = canvasMin.y - min.y;
            }
            else if (max.y > canvasMax.y)
            {
                shift.y = canvasMax.y - max.y;
            }
            if (shift == Vector3.zero)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                _cards[i].transform.position += shift;
            }
        }

        /// <summary>
        /// Returns the world-space box around the first count cards and the root canvas's box, each
        /// as bottom-left and top-right points. It returns false when there is no canvas above or
        /// no cards.
        /// </summary>
        private bool TryGetBounds(int count, out Vector2 min, out Vector2 max, out Vector2 canvasMin, out Vector2 canvasMax)
        {
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            canvasMin = canvasMax = Vector2.zero;
            Canvas canvas = GetComponentInParent<Canvas>();
            if (canvas == null || count == 0)
            {
                return false;
            }
            ((RectTransform)canvas.rootCanvas.transform).GetWorldCorners(_corners);
            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
            // order, so indices 0 and 2 are the lower and upper corners. Converting to Vector2
            // drops z.
            canvasMin = _corners[0];
            canvasMax = _corners[2];
            for (int i = 0; i < count; i++)
            {
                ((RectTransform)_cards[i].transform).GetWorldCorners(_corners);
                min = Vector2.Min(min, _corners[0]);
                max = Vector2.Max(max, _corners[2]);
            }
            return true;
        }
    }
}
