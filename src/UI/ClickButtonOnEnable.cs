/*
 * Each enable schedules one delayed call by method name, so enabling again within 0.1 s leaves two
 * clicks pending, while CancelPendingClick drops every pending one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    // Clicks the Button on this object shortly after the object is enabled.
    public class ClickButtonOnEnable : MonoBehaviour
    {
        private const float ClickDelay = 0.1f;

        private void OnEnable()
        {
            Invoke(nameof(InvokeButtonClick), ClickDelay);
        }

        public void CancelPendingClick()
        {
            CancelInvoke(nameof(InvokeButtonClick));
        }

        public void InvokeButtonClick()
        {
            // The Button is looked up when the click fires, not when it is scheduled.
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.Invoke();
                return;
            }
            Debug.LogWarning("No Button component found on this GameObject. Cannot invoke click on enable.");
        }
    }
}
