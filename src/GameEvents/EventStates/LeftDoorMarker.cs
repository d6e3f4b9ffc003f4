/*
 * Tags the left door child that GameEventStateOpenDoor finds and rotates.
 */
using UnityEngine;

namespace GameEvents.EventStates
{
    public class LeftDoorMarker : MonoBehaviour
    {
    }
}
