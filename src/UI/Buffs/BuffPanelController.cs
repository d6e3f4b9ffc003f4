using System.Collections.Generic;
using Events;
using Buffs.BuffBehaviours;
using Unity.VisualScripting;
using UnityEngine;

namespace UI.Buffs
{
    /// <summary>
    ///     Controls the UI panel that displays a player's active buffs.
    ///     Listens for buff update events and dynamically arranges buff widgets
    ///     in a radial layout.
    /// </summary>
    public class BuffPanelController : MonoBehaviour
    {
        [Header("References")] [SerializeField]
        private RectTransform _buffWidgetArea;

        [Header("Layout")] [SerializeField] private float _heightSpacing = 40f;
        [SerializeField] private int _radius = 120;
        [SerializeField] private float _angleSpacingDeg = 20f;
        [SerializeField] private float _baseAngle = 180f;

        private List<BuffWidgetController> _currentBuffWidgets = new();
        private List<BuffBehaviour> _playerBuffs = new();

        [ContextMenu("Refresh Buff Layout")]
        private void RefreshLayout()
        {
            UpdateBuffLayout(_playerBuffs);
        }

        private void Awake()
        {
            // Paired with the removal in OnDestroy, so the dispatcher stops calling into a
            // destroyed panel.
            GameEventDispatcher.OnPlayerBuffUpdated += OnPlayerBuffUpdate;
        }

        private void OnDestroy()
        {
            GameEventDispatcher.OnPlayerBuffUpdated -= OnPlayerBuffUpdate;
        }

        private void OnPlayerBuffUpdate(PlayerBuffUpdatedEvent eventData)
        {
            // Kept so the context-menu refresh can rebuild from the last event.
            _playerBuffs = eventData.CurrentBuffs;
            UpdateBuffLayout(_playerBuffs);
        }

        private void FixedUpdate()
        {
            // Walks backwards so RemoveAt does not skip the next entry.
            for (int i = _currentBuffWidgets.Count - 1; i >= 0; i--)
            {
                BuffWidgetController widget = _currentBuffWidgets[i];
                // IsDestroyed also catches widgets destroyed by Unity but still referenced.
                if (widget == null || widget.IsDestroyed())
                {
                    _currentBuffWidgets.RemoveAt(i);
                    continue;
                }

                widget.UpdateWidget();
            }
        }

        private void UpdateBuffLayout(List<BuffBehaviour> newPlayerBuffs)
        {
            PurgeCurrentBuffs();
            PopulateBuffArea(newPlayerBuffs);
        }

        /// <summary>
        ///     Destroy all the children in the _buffWidgetArea so that there are no leftovers during the populate stage.
        /// </summary>
        private void PurgeCurrentBuffs()
        {
            for (int i = 0; i < _currentBuffWidgets.Count; i++)
            {
                BuffWidgetController currentBuffWidget = _currentBuffWidgets[i];
                if (currentBuffWidget == null || currentBuffWidget.IsDestroyed())
                    continue;

                Destroy(currentBuffWidget.gameObject);
            }

            _currentBuffWidgets.Clear();
        }

        private void PopulateBuffArea(List<BuffBehaviour> newPlayerBuffs)
        {
            // An empty list leaves the area empty after the purge.
            int count = newPlayerBuffs.Count;
            if (count == 0) return;

            float angleSpacingRad = _angleSpacingDeg * Mathf.Deg2Rad;

            // Vertical offset in case the panel is off-centered
            float verticalOffset = -(_buffWidgetArea.rect.height - _heightSpacing) / 2;

            float yOffset = verticalOffset;

            float scale = 1.0f; // Reduce this value to make the arc narrower, e.g., 0.7f
            float minY = Mathf.Sin(-Mathf.PI / 2) * _radius; // The lowest offset at the bottom of the arc
            // Shift the arc up so its lowest point does not fall below the area's bottom offset
            float extraShift = 0f;
            // yOffset equals verticalOffset here, so for a positive radius this always holds and
            // extraShift equals _radius: 120 lifts the arc by 120.
            if (yOffset + minY < verticalOffset)
                extraShift = verticalOffset - (yOffset + minY);

            float baseAngleRad = _baseAngle * Mathf.Deg2Rad;

            for (int i = 0; i < count; i++)
            {
                BuffBehaviour buff = newPlayerBuffs[i];
                // Every buff needs a BuffVisualData; its widget prefab needs a RectTransform and a
                // BuffWidgetController.
                BuffVisualData buffUiData = buff.GetComponent<BuffVisualData>();
                GameObject buffWidget = Instantiate(buffUiData.BuffWidgetPrefab, _buffWidgetArea);
                RectTransform buffWidgetRect = buffWidget.GetComponent<RectTransform>();

                // Flip angle order so the left-most (index 0) has the largest angle
                float angle = baseAngleRad - i * angleSpacingRad;

                // Calculate positions
                float x = Mathf.Cos(angle) * _radius * scale;
                // Example with baseAngle 180, spacing 20 and radius 120: index 0 sits at x = -120,
                // y = yOffset + 120; index 1 at x ≈ -112.8, y ≈ yOffset + 161.
                float y = yOffset + Mathf.Sin(angle) * _radius + extraShift;

                buffWidgetRect.anchoredPosition = new Vector2(x, y);

                BuffWidgetController controller = buffWidget.GetComponent<BuffWidgetController>();
                controller.Initialize(buff, buffUiData);
                
                _currentBuffWidgets.Add(controller);
            }
        }
    }
}
