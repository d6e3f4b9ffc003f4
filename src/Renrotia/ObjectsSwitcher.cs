/*
 * Shows one GameObject from a list at a time, steps through the list by a given delta, and reports
 * the shown object's name through a string event. Awake shows the first entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Renrotia
{
    /// <summary>
    /// A concrete subclass lets Unity serialize the string event for the inspector.
    /// </summary>
    [System.Serializable]
    public class UnityEventString : UnityEvent<string> { }
    public class ObjectsSwitcher : MonoBehaviour
    {
        public UnityEventString outputName;
        public List<GameObject> list;
        int index;

        public void Switch(int delta)
        {
            index += delta;
            // Overshooting jumps to the other end rather than taking a remainder. Example: with 5
            // items at index 4, delta +2 gives 6, which becomes 0.
            if (index > list.Count - 1) index = 0;
            if (index < 0) index = list.Count - 1;
            SwitchTo(index);
        }

        void SwitchTo(int shownIndex)
        {
            for(int i=0; i<list.Count; ++i)
            {
                list[i].SetActive(i == shownIndex);
            }
            outputName?.Invoke(list[shownIndex].name);
        }

        public void Awake()
        {
            SwitchTo(0);
        }
    }

}
