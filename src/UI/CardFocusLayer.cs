using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    // A modal focus toggle. While at least one holder is registered,
    // the screen is covered by a full-screen darkening overlay and the 
    // focused item is parked inside the layer on top of it; releasing every holder puts the overlay away.
    public class CardFocusLayer : MonoBehaviour
    {
        public const float DefaultFadeSeconds = 0.1f;

        // Default overlay tint: black with a little transparency so the world behind stays readable but clearly unavailable.
        public static readonly Color DefaultColor = new Color(0f, 0f, 0f, 0.78f);
        
        const string LayerName = "CardFocusLayer";

        // Size of the overlay + the layer root.
        const float LayerSize = 20000f; 

        /// <summary>
        /// A set, so holding twice with one key counts once, and a single Release clears it.
        /// </summary>
        readonly HashSet<Object> _holders = new HashSet<Object>();

        Image _overlay;
        CanvasGroup _overlayGroup;

        // Returns the focus layer of the canvas that contains the given element, creating it on demand
        public static CardFocusLayer For(Component anyChild)
        {
            // Inactive parents are included. Nested canvases resolve to their root, so they share
            // one layer.
            Canvas canvas = anyChild != null ? anyChild.GetComponentInParent<Canvas>(true) : null;
            if (canvas == null)
                return null;

            Transform root = canvas.rootCanvas.transform;
            // Only direct children of the root canvas are searched. A layer placed deeper is not
            // found, and a second one is created.
            for (int i = 0; i < root.childCount; i++)
            {
                if (root.GetChild(i).TryGetComponent(out CardFocusLayer existing))
                    return existing;
            }
            return Create(root);
        }

        static CardFocusLayer Create(Transform root)
        {
            GameObject layerObject = new GameObject(LayerName, typeof(RectTransform));
            // Same layer as the canvas, so camera culling treats both alike.
            layerObject.layer = root.gameObject.layer;

            RectTransform layerRect = (RectTransform)layerObject.transform;
            layerRect.SetParent(root, false);
            layerRect.anchorMin = layerRect.anchorMax = layerRect.pivot = new Vector2(0.5f, 0.5f);
            layerRect.anchoredPosition = Vector2.zero;
            layerRect.sizeDelta = new Vector2(LayerSize, LayerSize);
            layerRect.localScale = Vector3.one;

            GameObject overlayObject = new GameObject("Overlay",
                typeof(RectTransform), typeof(CanvasRenderer), typeof(Image), typeof(CanvasGroup));
            overlayObject.layer = layerObject.layer;
            RectTransform overlayRect = (RectTransform)overlayObject.transform;
            overlayRect.SetParent(layerRect, false);
            Stretch(overlayRect);

            CardFocusLayer layer = layerObject.AddComponent<CardFocusLayer>();
            layer._overlay = overlayObject.GetComponent<Image>();
            layer._overlay.raycastTarget = false;
            layer._overlay.color = DefaultColor;
            layer._overlayGroup = overlayObject.GetComponent<CanvasGroup>();
            // The overlay never catches raycasts: it darkens the screen but does not block input
            // to what lies behind.
            layer._overlayGroup.blocksRaycasts = false;
            layer._overlayGroup.interactable = false;
            layer._overlayGroup.alpha = 0f;
            overlayObject.SetActive(false);

            layerRect.SetAsLastSibling();
            return layer;
        }

        static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.offsetMin = rect.offsetMax = Vector2.zero;
            rect.localScale = Vector3.one;
        }

        // Parents a focused item into the layer (no-op when it already is there).
        public void Adopt(Transform item)
        {
            if (item == null || item.parent == transform)
                return;
            // World position is kept, so adopting does not move the item on screen.
            item.SetParent(transform, true);
            CentreAnchors(item as RectTransform);
        }

        public static void CentreAnchors(RectTransform rect)
        {
            if (rect == null)
                return;
            Vector3 position = rect.position;
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            // Position is restored after the anchors change, because changing them alone would
            // shift the rect.
            rect.position = position;
        }

        // Puts the screen into focus mode on behalf of the given holder and shows
        // the item on top of the overlay.
        public void Hold(Object key, Color color, float fadeSeconds)
        {
            if (key == null)
                return;
            _holders.Add(key);
            // The layer is re-raised on every Hold because siblings may have been added since. The
            // overlay goes first so adopted items draw above it.
            transform.SetAsLastSibling();
            _overlay.transform.SetAsFirstSibling();
            _overlay.color = color;
            _overlay.gameObject.SetActive(true);

            _overlayGroup.DOKill();
            if (fadeSeconds > 0f)
                _overlayGroup.DOFade(1f, fadeSeconds * (1f - _overlayGroup.alpha)).SetEase(Ease.OutQuad).SetUpdate(true);
            else
                _overlayGroup.alpha = 1f;
        }

        // Releases a holder; when it was the last one the overlay is removed
        // and the layer disengages. Unknown keys are ignored.
        public void Release(Object key, float fadeSeconds)
        {
            // Only the release of the last known holder goes on to hide the overlay.
            if (key == null || !_holders.Remove(key) || _holders.Count > 0)
                return;
            _overlayGroup.DOKill();
            if (fadeSeconds > 0f && isActiveAndEnabled)
            {
                _overlayGroup.DOFade(0f, fadeSeconds * _overlayGroup.alpha).SetEase(Ease.InQuad).SetUpdate(true).OnComplete(() =>
                {
                    // Checked again because a holder may exist by the time the fade finishes.
                    if (_holders.Count == 0)
                        _overlay.gameObject.SetActive(false); 
                });
            }
            else
            {
                _overlayGroup.alpha = 0f;
                _overlay.gameObject.SetActive(false);
            }
        }

        void OnDisable()
        {
            // Every holder is dropped, so Release calls for earlier keys are later ignored as
            // unknown.
            _holders.Clear(); 
            if (_overlayGroup != null)
            {
                _overlayGroup.DOKill();
                _overlayGroup.alpha = 0f;
            }
        }
    }
}
