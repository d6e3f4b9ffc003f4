using UnityEngine;

namespace UI.GuildLibrary
{
    /// <summary>
    /// The notice of a card discovered in the library. Only its open state is read: the update alert waits while it
    /// is open.
    /// </summary>
    public class LibraryCardDiscoveredDialogController : MonoBehaviour
    {
        public bool IsOpen { get; private set; }
    }
}
