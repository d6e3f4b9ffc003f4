/*
 * Tags the right door child that GameEventStateOpenDoor finds and rotates.
 */
using UnityEngine;

namespace GameEvents.EventStates
{
    public class RightDoorMarker : MonoBehaviour
    {
    }
}
