using System.Linq;
using Cards;
using DG.Tweening;
using Managers;
using TMPro;
using UI.Hero;
using UI.Positioning;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GuildLibrary
{
    // The exhibit's card shown larger (by _zoomFactor) over the card it sits on.
    // It grows in and fades in, and shrinks back and fades out when hidden.
    //
    // The hovered card's keyword pop-up opens against the zoom rather than against
    // the little widget card under it (UI.Hero.CardUI.SetKeywordPopUpPlacement).
    public class LibraryCardZoom : MonoBehaviour
    {
        [Tooltip("Shown over the card, centred on it. Authored inactive, with a CanvasGroup that blocks no raycast.")]
        [SerializeField] RectTransform _root;
        [Tooltip("How much larger than the card beneath the zoom is drawn: 1.5 is 50% larger.")]
        [SerializeField][Min(1f)] float _zoomFactor = 1.5f;
        [Tooltip("Seconds to grow in and to shrink out.")]
        [SerializeField][Min(0f)] float _fadeDuration = 0.1f;
        [SerializeField] LibraryCardDisplay _display;

        [Tooltip("Where the hovered card's keyword pop-up opens, against the zoom. Distance in screen pixels, offset in the tooltip canvas's units. Read at every placement, so it can be tuned in Play mode.")]
        [SerializeField] UIAdaptivePlacement _keywordPopUp = new UIAdaptivePlacement(UIPositioningSide.Left, 10, Vector2.zero, true);
        [Tooltip("The tarot the card generates, beside the zoom. Scale is relative to the zoomed card; distance and offset are in card units. Read at every hover, so it can be tuned in Play mode.")]
        [SerializeField] CardTarotPreviewPlacement _tarotPreview = new CardTarotPreviewPlacement { Scale = 0.8f, Distance = 8f, UseTooltipDelay = true, FadeSeconds = 0.1f };

        [Tooltip("While the keyword pop-up or the tarot is open, the screen under the zoom is darkened (UI.CardFocusLayer): only the zoom, its tarot and the pop-up stay above. Read each time the overlay comes up.")]
        [SerializeField] Color _focusOverlayColor = CardFocusLayer.DefaultColor;
        [SerializeField][Min(0f)] float _focusFadeSeconds = CardFocusLayer.DefaultFadeSeconds;

        CardTarotPreview _tarotPreviewView;
        CardFocusLayer _focusLayer;
        TooltipController _keywordPopUpPresenter;
        CardUI _hoveredCard;
        bool _popUpOpen;
        bool _focused;
        /// <summary>
        /// The one that showed the zoom. Only it can hide it, and null means the zoom is hidden or
        /// shrinking out.
        /// </summary>
        Object _owner;
        CanvasGroup _group;
        /// <summary>
        /// Target scale over the zoom factor, which is the size of the card beneath. With a target
        /// of 1.5 and a factor of 1.5 it is 1.0. Grow-in starts here and shrink-out ends here.
        /// </summary>
        Vector3 _baseScale;

        void Awake()
        {
            if (_root == null)
                return;

            _group = _root.GetComponent<CanvasGroup>();
            // Play starts with the zoom out of sight.
            _root.gameObject.SetActive(false);
        }

        void OnEnable()
        {
            // Subscribed on each enable and unsubscribed on disable, so the presenter never calls
            // into a disabled zoom.
            _keywordPopUpPresenter = TooltipManager.GetTooltipController(TooltipType.Generic);
            if (_keywordPopUpPresenter != null)
                _keywordPopUpPresenter.OnOwnerChanged += HandleKeywordPopUpOwnerChanged;
        }

        void OnDisable()
        {
            if (_keywordPopUpPresenter != null)
                _keywordPopUpPresenter.OnOwnerChanged -= HandleKeywordPopUpOwnerChanged;
            _keywordPopUpPresenter = null;
            _popUpOpen = false;
            HideNow();
        }

        // Whether the open pop-up is the hovered card's, not some other trigger's.
        void HandleKeywordPopUpOwnerChanged(TooltipTrigger owner)
        {
            // Only the hovered card's own pop-up counts. A pop-up opened by any other trigger
            // leaves the overlay down.
            _popUpOpen = owner != null
                && _hoveredCard != null
                && owner.transform == _hoveredCard.transform;
            RefreshFocus();
        }

        // The screen under the zoom is darkened for as long as the zoom is shown
        // with its keyword pop-up or its tarot open.
        void RefreshFocus()
        {
            var focused = _owner != null
                && (_popUpOpen || (_tarotPreviewView != null && _tarotPreviewView.VisibleOwner != null));
            // Hold and Release are called only when the state flips, so each Hold is matched by
            // one Release. Before the first Show there is no focus layer, and _focused stays
            // false.
            if (focused == _focused || _focusLayer == null)
                return;

            _focused = focused;

            if (focused)
                _focusLayer.Hold(this, _focusOverlayColor, _focusFadeSeconds);
            else
                _focusLayer.Release(this, _focusFadeSeconds);
        }

        // The zoom is lifted into the focus layer once, so the darkening
        // overlay is drawn beneath it rather than over it.
        void AdoptIntoFocusLayer()
        {
            if (_focusLayer != null)
                return;

            _focusLayer = CardFocusLayer.For(_root);
            if (_focusLayer != null)
                _focusLayer.Adopt(_root);
        }

        public void Show(Object owner, CardDefinition card, LibraryCardDisplay source)
        {
            if (_root == null || _display == null || card == null || source == null)
                return;

            _owner = owner;
            // Stops a shrink still running from a previous hover. Killed tweens do not complete,
            // so its OnComplete never switches off this new show.
            KillTweens();

            AdoptIntoFocusLayer();
            _hoveredCard = source.CardView;
            // The new card's pop-up has not been reported yet.
            _popUpOpen = false;
            _root.gameObject.SetActive(true);
            // Drawn above its siblings.
            _root.SetAsLastSibling();

            _display.Show(card, attachTooltips: true);

            // Size and position are set before the tarot and the pop-up are tied to the zoom card.
            var target = Place(source);
            ShowTarots(card);
            AimKeywordPopUp(source);

            // Grows in from the target shrunk by the zoom factor, and shrinks
            // back to it on the way out.
            _baseScale = target / _zoomFactor;
            // The z scale is divided too: 1 over 1.5 gives about 0.667.
            _root.localScale = _baseScale;
            // SetUpdate(true) runs the tween on unscaled time, so it still plays while
            // Time.timeScale is 0.
            _root.DOScale(target, _fadeDuration).SetEase(Ease.OutQuad).SetUpdate(true);
            if (_group != null)
            {
                // Every show fades in from fully transparent, even one that cuts into a fade-out.
                _group.alpha = 0f;
                _group.DOFade(1f, _fadeDuration).SetEase(Ease.OutQuad).SetUpdate(true);
            }
        }

        public void Hide(Object owner)
        {
            // A late hide from an earlier hover cannot close a zoom shown since for someone else.
            if (owner != _owner || _root == null)
                return;

            // Cleared before RefreshFocus, so the overlay starts lifting while the zoom shrinks.
            _owner = null;
            KillTweens();
            RefreshFocus();

            // Hidden at once when there is nothing to animate: already inactive, zero duration, or
            // no CanvasGroup to fade.
            if (!_root.gameObject.activeInHierarchy || _fadeDuration <= 0f || _group == null)
            {
                HideNow();
                return;
            }

            _root.DOScale(_baseScale, _fadeDuration).SetEase(Ease.InQuad).SetUpdate(true);
            _group.DOFade(0f, _fadeDuration).SetEase(Ease.InQuad).SetUpdate(true).OnComplete(() =>
            {
                // A Show during the shrink sets the owner again, and the zoom must stay up for it.
                if (_owner == null)
                    HideNow();
            });
        }

        void HideNow()
        {
            // Also reached from OnDisable, so a disabled zoom never keeps the overlay held.
            _owner = null;
            KillTweens();
            RefreshFocus();

            // The tarot is hidden with the zoom.
            if (_tarotPreviewView != null)
                _tarotPreviewView.HideNow();

            if (_root != null)
                _root.gameObject.SetActive(false);
        }

        // The tarot the card generates, beside the zoom rather than beside the
        // widget card. One view, made on first use from the zoom's display's
        // card prefab (see UI.Hero.CardTarotPreview).
        void ShowTarots(CardDefinition card)
        {
            var cardView = _display.CardView;
            if (cardView == null)
                return;

            if (_tarotPreviewView == null)
            {
                var cardPrefab = _display.CardPrefab;
                if (cardPrefab == null)
                    return;

                _tarotPreviewView = CardTarotPreview.Create(_root, cardPrefab, () => _tarotPreview);
                // The focus overlay is up while the tarot is.
                _tarotPreviewView.Changed += RefreshFocus;
            }

            // Anchored to the zoom's card rather than the widget card.
            _tarotPreviewView.Show(this, card, cardView.transform as RectTransform);
        }

        // The hovered card's keyword pop-up opens against the zoom, not against the
        // little widget card under it (_keywordPopUp sets the side and the
        // distance, read at each open).
        void AimKeywordPopUp(LibraryCardDisplay source)
        {
            var sourceCard = source.CardView;
            var zoomCard = _display.CardView;
            if (sourceCard == null || zoomCard == null)
                return;

            // Set on the widget card, the one actually hovered; only where its pop-up opens moves
            // to the zoom.
            sourceCard.SetKeywordPopUpSource(zoomCard.transform);
            sourceCard.SetKeywordPopUpPlacement(() => _keywordPopUp);
        }

        void KillTweens()
        {
            if (_root != null)
                _root.DOKill();
            if (_group != null)
                _group.DOKill();
        }

        // Takes over the widget card's rect in world space, centred on it. The
        // target scale is converted into the zoom's parent's space.
        // Returns the target scale.
        Vector3 Place(LibraryCardDisplay source)
        {
            var area = source.Area;
            // Evens out different card scales in the two displays. A source at 0.5 and a zoom
            // display at 1 give 0.5, so with a factor of 1.5 the zoom is 0.75 of the area's world
            // scale. A zoom scale of 0 falls back to 1.
            var areaRatio = _display.CardScale > 0f ? source.CardScale / _display.CardScale : 1f;
            var target = area.lossyScale * (_zoomFactor * areaRatio);

            // World scale over the parent's world scale gives local scale: a target of 3 under a
            // parent of 2 gives 1.5. A zero axis falls back to 1 rather than dividing by zero.
            var parentScale = _root.parent != null ? _root.parent.lossyScale : Vector3.one;

            // Same rect as the area; only the scale makes it larger.
            _root.sizeDelta = area.rect.size;
            _root.localScale = new Vector3(
                parentScale.x != 0f ? target.x / parentScale.x : 1f,
                parentScale.y != 0f ? target.y / parentScale.y : 1f,
                1f);
            // The area's rect centre in world space, whatever the area's pivot.
            _root.position = area.TransformPoint(area.rect.center);
            // Runs after both scale and position are set, since the corners depend on both.
            KeepInsideCanvas();

            // Local scale, the space DOScale tweens in.
            return _root.localScale;
        }

        // Where the zoom would hang over the root canvas's edge, it is shifted
        // back inside.
        void KeepInsideCanvas()
        {
            var canvas = _root.GetComponentInParent<Canvas>();
            if (canvas == null)
                return;

            var viewport = (RectTransform)canvas.rootCanvas.transform;

            var viewportCorners = new Vector3[4];
            var rootCorners = new Vector3[4];
            viewport.GetWorldCorners(viewportCorners);
            _root.GetWorldCorners(rootCorners);

            var shift = Vector3.zero;
            // Corners 0 and 2 are bottom-left and top-right. The low edge wins: a zoom wider or
            // taller than the canvas is aligned left or bottom and overhangs on the other side.
            if (rootCorners[0].x < viewportCorners[0].x)
                shift.x = viewportCorners[0].x - rootCorners[0].x;
            else if (rootCorners[2].x > viewportCorners[2].x)
                shift.x = viewportCorners[2].x - rootCorners[2].x;
            if (rootCorners[0].y < viewportCorners[0].y)
                shift.y = viewportCorners[0].y - rootCorners[0].y;
            else if (rootCorners[2].y > viewportCorners[2].y)
                shift.y = viewportCorners[2].y - rootCorners[2].y;

            _root.position += shift;
        }
    }
}
