namespace Game
{
    /// <summary>
    /// Holds the metrics of the current run; a new run starts from fresh ones.
    /// </summary>
    public class GameMetricsCollector
    {
        public GameMetrics GameMetrics { get; private set; } = new GameMetrics();

        public void Reset()
        {
            GameMetrics = new GameMetrics();
        }
    }
}
