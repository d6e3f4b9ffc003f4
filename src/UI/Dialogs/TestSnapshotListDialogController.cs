using UnityEngine;

namespace UI.Dialogs
{
    /// <summary>
    /// The list of test snapshots. Only its open state is read: the update alert waits while it is open.
    /// </summary>
    public class TestSnapshotListDialogController : MonoBehaviour
    {
        public bool IsOpen { get; private set; }
    }
}
