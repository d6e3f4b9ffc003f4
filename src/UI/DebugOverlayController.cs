using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace UI
{
    public class DebugOverlayController : MonoBehaviour
    {
        [SerializeField] TMP_Text[] _debugTextArray;

        Dictionary<string, int> _labelToIndex = new Dictionary<string, int>();
        HashSet<int> _usedIndices = new HashSet<int>();

        public void UpdateDebugInfo(string label, string value)
        {
        }

        /// <summary>
        /// Returns the first index not yet used, or -1 when every slot is taken or the array is
        /// empty.
        /// </summary>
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
