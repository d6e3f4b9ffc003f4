using UnityEngine;

namespace Telemetry
{
    /// <summary>
    /// Collects the events of the current run for telemetry. No run collector is started, so
    /// Current stays null and nothing is recorded.
    /// </summary>
    public class RunTelemetryCollector
    {
        public static RunTelemetryCollector Current { get; private set; }

        public void RecordDiscard(GameObject cardObject)
        {
            Debug.Log($"TELEMETRY : discard {cardObject.name}");
        }
    }
}
