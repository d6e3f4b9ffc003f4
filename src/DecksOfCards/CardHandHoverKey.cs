using Interaction;
using UnityEngine;

namespace DecksOfCards
{
    /// <summary>
    /// A bare collider for a hand card, parented onto the card's model so it follows the card, and pointing
    /// back at that card's own <see cref="InteractionController"/> through a proxy target. It also carries an
    /// optional display quad of its own, hidden by default.
    /// </summary>
    public class CardHandHoverKey : MonoBehaviour
    {
        /// <summary>
        /// The display material needs a _Color property for the tint to apply.
        /// </summary>
        private static readonly int ColorProperty = Shader.PropertyToID("_Color");

        private BoxCollider _collider;
        private InteractionController _interactionController;
        private MeshRenderer _displayRenderer;
        private MaterialPropertyBlock _propertyBlock;
        private GameObject _card;

        /// <summary>
        /// The card this collider speaks for; <c>null</c> when it is bound to none.
        /// </summary>
        public GameObject Card => _card;

        /// <summary>
        /// The collider that stands in for the card.
        /// </summary>
        public BoxCollider Collider => _collider;

        /// <summary>
        /// Builds the key as a child of <paramref name="parent"/>, with its collider, its proxy interaction
        /// controller and a hidden display child that shows <paramref name="displayMesh"/> turned to face up.
        /// </summary>
        public static CardHandHoverKey Create(Transform parent, Mesh displayMesh)
        {
            GameObject keyObject = new GameObject("HandHoverKey");
            // Local values are kept, so the key sits at the parent's origin until Place moves it.
            keyObject.transform.SetParent(parent, false);
            CardHandHoverKey key = keyObject.AddComponent<CardHandHoverKey>();
            key._collider = keyObject.AddComponent<BoxCollider>();

            // Forwards interactions to the card's controller once Bind sets the proxy target.
            key._interactionController = keyObject.AddComponent<InteractionController>();

            GameObject displayObject = new GameObject("Display");
            displayObject.transform.SetParent(keyObject.transform, false);
            // Lays the mesh flat, so its width follows X and its height follows the collider's
            // depth. Place scales it to match.
            displayObject.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            displayObject.AddComponent<MeshFilter>().sharedMesh = displayMesh;
            key._displayRenderer = displayObject.AddComponent<MeshRenderer>();
            key._displayRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            key._displayRenderer.receiveShadows = false;
            // Hidden until SetDisplay is called with a material.
            key._displayRenderer.enabled = false;
            // Tints through a property block while keeping the shared material.
            key._propertyBlock = new MaterialPropertyBlock();

            return key;
        }

        /// <summary>
        /// Points the key at its card's interaction controller and puts the display on the card's layer.
        /// </summary>
        public void Bind(GameObject card)
        {
            _card = card;
            // A null card clears the proxy target, so the collider forwards to nothing.
            InteractionController target = card != null ? card.GetComponent<InteractionController>() : null;

            _interactionController.SetProxyTarget(target);

            // Name and layer change only for a real card; unbinding keeps the old ones.
            if (card != null)
            {
                name = "HandHoverKey (" + card.name + ")";
                // The display shares the card's layer, so cameras that draw the card also draw it.
                _displayRenderer.gameObject.layer = card.layer;
            }
        }

        /// <summary>
        /// Sizes and places the key in its parent's local space; the display sits on top of the collider and
        /// covers its width and depth.
        /// </summary>
        public void Place(Vector3 localCenter, Vector3 size)
        {
            transform.localPosition = localCenter;
            transform.localRotation = Quaternion.identity;
            // The collider is centred on the key, so localCenter alone sets its place.
            _collider.center = Vector3.zero;
            _collider.size = size;

            Transform displayTransform = _displayRenderer.transform;
            // The display sits on the top face of the box. A size of (2, 0.2, 3) puts it 0.1 up,
            // scaled 2 by 3.
            displayTransform.localPosition = new Vector3(0f, size.y * 0.5f, 0f);
            displayTransform.localScale = new Vector3(size.x, size.z, 1f);
        }

        /// <summary>
        /// Shows this key's own display with the given material and color, or hides it. It is shown only when
        /// a material is given.
        /// </summary>
        public void SetDisplay(bool shown, Material material, Color color)
        {
            // Without a material the display stays hidden even when asked to show.
            bool isShown = shown && material != null;
            _displayRenderer.enabled = isShown;

            if (!isShown)
            {
                return;
            }

            _displayRenderer.sharedMaterial = material;
            // The one block is reused; each call overwrites its color.
            _propertyBlock.SetColor(ColorProperty, color);
            _displayRenderer.SetPropertyBlock(_propertyBlock);
        }
    }
}
