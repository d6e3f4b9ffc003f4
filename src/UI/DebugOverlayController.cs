/*
 * Shows labelled debug values in a fixed set of text slots, giving each new label the lowest free
 * slot and rewriting that slot on later updates.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace UI
{
    public class DebugOverlayController : MonoBehaviour
    {
        [SerializeField] TMP_Text[] _debugTextArray;

        Dictionary<string, int> _labelToIndex = new Dictionary<string, int>();
        /// <summary>
        /// Slots are never released, so once all are taken any new label is dropped. Example: with
        /// three slots, a fourth label is ignored, while updating the second label rewrites slot 1.
        /// </summary>
        HashSet<int> _usedIndices = new HashSet<int>();

        public void UpdateDebugInfo(string label, string value)
        {
            // Each label keeps the slot it got first; a label with no free slot left is not shown.
            if (!_labelToIndex.TryGetValue(label, out int index))
            {
                index = FindFreeIndex();
                if (index < 0)
                {
                    return;
                }
                _labelToIndex[label] = index;
                _usedIndices.Add(index);
            }

            _debugTextArray[index].SetText(label + ": " + value);
        }

        int FindFreeIndex()
        {
            for (int i = 0; i < _debugTextArray.Length; i++)
            {
                if (!_usedIndices.Contains(i))
                    return i;
            }

            return -1;
        }
    }
}
