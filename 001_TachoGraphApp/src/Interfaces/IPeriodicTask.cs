namespace TachoGraphApp.Interfaces
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for Long running prucess class.
    /// </summary>
    public interface IPeriodicTask
    {
        /// <summary>
        /// Gets the interval to provide delay between two tasks.
        /// </summary>
        TimeSpan Interval { get; }
        
        /// <summary>
        /// Method which will start the job.
        /// </summary>
        Task<bool> StartJob();
        
        /// <summary>
        /// Method which will start the job only once.
        /// </summary>
        void StartOneTimeJob();
    }
}
