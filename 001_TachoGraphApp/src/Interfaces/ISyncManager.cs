namespace TachoGraphApp.Interfaces
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Results are keyed by string with object values, so each entry must be cast. Cancellation
    /// through the token is cooperative.
    /// </summary>
    public interface ISyncManager
    {
        /// <summary>
        /// This method retireves all the save data after application restarted.
        /// </summary>
        /// <param name="cancellationToken">
        /// This callback will be used to stop the task.
        /// </param>
        Task<Dictionary<string, object>> SyncContent(CancellationToken cancellationToken);
    }
}
