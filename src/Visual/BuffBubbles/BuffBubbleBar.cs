/*
 * Keeps one text label per bubble-showing buff under a carrier, and rebuilds the whole set on each
 * Present call. Present finds or creates the bar. Show then uses Clear to remove the previous
 * labels and handlers, and adds one label and two event handlers for each live buff. Refresh
 * rewrites every label from the parallel lists _shownBuffs and _bubbles. Clear removes exactly the
 * handlers Show added, so neither a new Show nor the bar's destruction leaves handlers on the
 * buffs.
 */
using System.Collections.Generic;
using Buffs.BuffBehaviours;
using Managers;
using TMPro;
using UI.Buffs;
using UnityEngine;

namespace Visual.BuffBubbles
{
    /// <summary>
    /// The bubbles above an encounter: one per buff whose visual data asks for a bubble, with its
    /// name and its bubble value, kept current while the buff lives.
    /// </summary>
    public class BuffBubbleBar : MonoBehaviour
    {
        private const string BarName = "BuffBubbles";

        /// <summary>
        /// Parallel to _bubbles: index i of each list is one buff and its label. Both lists are
        /// appended together in Show and emptied together in Clear, so their indices always match.
        /// </summary>
        private readonly List<BuffBehaviour> _shownBuffs = new List<BuffBehaviour>();
        private readonly List<TMP_Text> _bubbles = new List<TMP_Text>();

        /// <summary>Shows the carrier's buffs in its bar, made on first use.</summary>
        public static void Present(Transform carrier, List<BuffBehaviour> buffList)
        {
            // Passing true includes inactive children, so an inactive bar is reused and no second
            // bar is made.
            BuffBubbleBar bar = carrier.GetComponentInChildren<BuffBubbleBar>(true);
            if (bar == null)
            {
                GameObject barObject = new GameObject(BarName);
                barObject.transform.SetParent(carrier, false);
                bar = barObject.AddComponent<BuffBubbleBar>();
            }
            bar.Show(buffList);
        }

        private void Show(List<BuffBehaviour> buffList)
        {
            Clear();
            foreach (BuffBehaviour buff in buffList)
            {
                // A skipped buff gets neither a label nor a subscription, which keeps both lists
                // the same length.
                if (buff == null || buff.HasExpired() || !buff.TryGetComponent(out BuffVisualData visualData) || !visualData.ShowBubble)
                {
                    continue;
                }
                // Names count from 1: the third label made is Bubble3.
                GameObject bubble = new GameObject("Bubble" + (_bubbles.Count + 1));
                bubble.transform.SetParent(transform, false);
                _bubbles.Add(bubble.AddComponent<TextMeshProUGUI>());
                _shownBuffs.Add(buff);
                buff.BubbleValueChanged += Refresh;
                buff.TurnStartEvent += OnBuffTurnStart;
            }
            Refresh();
        }

        private void OnBuffTurnStart(BuffTurnEvent eventData)
        {
            Refresh();
        }

        private void Refresh()
        {
            for (int i = 0; i < _shownBuffs.Count; i++)
            {
                BuffBehaviour buff = _shownBuffs[i];
                // Either object may have been destroyed since Show. Such a pair is skipped, and
                // the other labels keep their indices.
                if (buff == null || _bubbles[i] == null)
                {
                    continue;
                }
                string label = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(buff.GetComponent<BuffVisualData>().Name);
                // With a bubble value of 2 the label reads the localized name, a space and 2.
                // Without a value it is the name alone.
                _bubbles[i].SetText(buff.TryGetBubbleValue(out int value) ? label + " " + value : label);
            }
        }

        private void Clear()
        {
            foreach (BuffBehaviour buff in _shownBuffs)
            {
                if (buff != null)
                {
                    buff.BubbleValueChanged -= Refresh;
                    buff.TurnStartEvent -= OnBuffTurnStart;
                }
            }
            foreach (TMP_Text bubble in _bubbles)
            {
                if (bubble != null)
                {
                    Destroy(bubble.gameObject);
                }
            }
            _shownBuffs.Clear();
            _bubbles.Clear();
        }

        private void OnDestroy()
        {
            // Without this, the buffs would keep delegates pointing at a destroyed bar.
            Clear();
        }
    }
}
