using UnityEngine;

namespace Telemetry
{
    /// <summary>
    /// Collects the events of the current run for telemetry. A collector is Current while a run is
    /// on: the GameManager makes one as the run starts or resumes and clears it as the run closes.
    /// </summary>
    public class RunTelemetryCollector
    {
        public static RunTelemetryCollector Current { get; set; }

        public void RecordDiscard(GameObject cardObject)
        {
            Debug.Log($"TELEMETRY : discard {cardObject.name}");
        }
    }
}
