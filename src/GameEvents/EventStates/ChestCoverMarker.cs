using UnityEngine;

namespace GameEvents.EventStates
{
    // Marker component for chest cover identification
    public class ChestCoverMarker : MonoBehaviour
    {
    }
}
