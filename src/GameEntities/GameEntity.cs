/*
 * Holds the inspector-authored data shared by dungeon entities: identity, display name and
 * description, visual prefabs and icons, a tooltip flag, a trigger count and a level. Every field
 * is read through a get-only property, and only the renderer object can be replaced at runtime,
 * through SetRenderObject. Subclasses extend it: GetLevel and TryGetCardIconValue are virtual, so
 * a derived entity can report its own level or a number to draw on its card icon.
 */
using UnityEngine;
using Enums;

namespace GameEntities
{
    public class GameEntity : MonoBehaviour
    {
        [SerializeField] protected GameEntityId _ID;
        [SerializeField] protected string _name;
        [SerializeField] protected string _description;
        [SerializeField] protected GameObject _rendererObject;
        [SerializeField] protected GameObject _cardIconPrefab;
        [SerializeField] protected Texture2D _cardIconIllustration;
        [SerializeField] protected Sprite _inventoryIconIllustration;
        [Tooltip("Show this entity's tooltip when the pointer rests on it in the dungeon.")]
        [SerializeField] protected bool _showTooltip = true;
        [SerializeField] protected int _triggerCount = 1;
        [SerializeField] protected bool _infiniteTriggers = false;
        [SerializeField] protected int _level = 1;

        public GameEntityId ID { get => _ID; }
        public string Name { get => _name; }
        public string Description { get => _description; }
        public GameObject RendererObject { get => _rendererObject; }
        public GameObject CardIconPrefab { get => _cardIconPrefab; }
        public Texture2D CardIconIllustration { get => _cardIconIllustration; }
        public Sprite InventoryIconIllustration { get => _inventoryIconIllustration; }
        public bool ShowTooltip { get => _showTooltip; }
        /// <summary>
        /// The infinite flag wins over the authored count, so with _infiniteTriggers set, a count
        /// of 1 still reads as int.MaxValue.
        /// </summary>
        public int TriggerCount { get => _infiniteTriggers ? int.MaxValue : _triggerCount; }
        public bool InfiniteTriggers { get => _infiniteTriggers; }

        /// <summary>
        /// After this call, RendererObject returns the new reference instead of the authored one.
        /// </summary>
        public void SetRenderObject(GameObject rendererObject)
        {
            _rendererObject = rendererObject;
        }
        
        public virtual int GetLevel()
        {
            return _level;
        }

        /// <summary>
        /// Nothing visual here. Entities that runs a value onto their card icon,
        /// such as a trap's damage, override this.
        /// </summary>
        public virtual bool TryGetCardIconValue(out int value)
        {
            // The base default sets value to 0 and returns false, which means no number is drawn.
            // GameEntityTrap overrides this.
            value = 0;
            return false;
        }
    }
}
