using DamageNumbersPro;
using UnityEngine;

namespace UI.Buffs
{
    /// <summary>
    ///     Stores visual data for a buff, including UI prefabs, damage number visuals, and target effects.
    ///     Attach to a buff GameObject to define its display and effect assets.
    /// </summary>
    public class BuffVisualData : MonoBehaviour
    {
        /// <summary>
        /// BuffPanelController instantiates this prefab once per player buff.
        /// </summary>
        [SerializeField] private GameObject _buffWidgetPrefab;
        [SerializeField] private Sprite _buffIllustrationSprite;
        /// <summary>
        /// Optional: when unset, the widget keeps its spawner's own damage-number prefab.
        /// </summary>
        [SerializeField] private DamageNumber _damageNumberPrefab;
        [SerializeField] private GameObject _targetEffectPrefab;
        [SerializeField] private string _name;
        [SerializeField] private string _description;

        [Tooltip("Show this buff as a bubble above the encounter carrying it. "
                 + "Off by default. The player's buffs never show a bubble - they have the HUD "
                 + "buff panel.")]
        [SerializeField] private bool _showBubble;

        public GameObject BuffWidgetPrefab => _buffWidgetPrefab;
        public Sprite BuffIllustrationSprite => _buffIllustrationSprite;
        public DamageNumber DamageNumberPrefab => _damageNumberPrefab;
        public GameObject TargetEffectPrefab => _targetEffectPrefab;
        public string Name => _name;
        public string Description => _description;
        public bool ShowBubble => _showBubble;
    }
}
