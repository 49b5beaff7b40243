namespace SystemLibrary
{
    using System.Diagnostics;

    /// <summary>
    /// Measures the time of an operation with the system's high-resolution counter.
    /// </summary>
    public class HighPerformanceTimer
    {
        /// <summary>
        /// The counter.
        /// </summary>
        private Stopwatch m_stopwatch = new Stopwatch();

        /// <summary>
        /// Starts a new measurement.
        /// </summary>
        public void Start()
        {
            m_stopwatch.Reset();
            m_stopwatch.Start();
        }

        /// <summary>
        /// Stops the measurement.
        /// </summary>
        public void Stop()
        {
            m_stopwatch.Stop();
        }

        /// <summary>
        /// Gets the measured time in seconds.
        /// </summary>
        public double Duration
        {
            get { return m_stopwatch.Elapsed.TotalSeconds; }
        }
    }
}
