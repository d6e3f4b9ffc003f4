using UnityEngine;

namespace UI.Dialogs
{
    /// <summary>
    /// The telemetry consent question. Only its open state is read: the update alert waits while it is open.
    /// </summary>
    public class TelemetryConsentDialogController : MonoBehaviour
    {
        public bool IsOpen { get; private set; }
    }
}
