using UnityEngine;

namespace Visual
{
    /// <summary>
    /// Tints its renderers while active, e.g. to grey out a card that cannot be played now. The
    /// renderers keep their shared materials: the tint goes through a property block.
    /// </summary>
    public class GenericHighlightColor : MonoBehaviour
    {
        private static readonly int ColorProperty = Shader.PropertyToID("_BaseColor");

        [SerializeField] private Renderer[] _renderers = new Renderer[0];
        [SerializeField] private Color _activeColor = new Color(0.45f, 0.45f, 0.45f, 1f);

        public void Activate()
        {
            SetActive(true);
        }

        public void Deactivate()
        {
            SetActive(false);
        }

        private void SetActive(bool active)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            foreach (Renderer targetRenderer in _renderers)
            {
                targetRenderer.GetPropertyBlock(block);
                block.SetColor(ColorProperty, active ? _activeColor : Color.white);
                targetRenderer.SetPropertyBlock(block);
            }
        }
    }
}
