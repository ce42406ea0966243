using System;

namespace TachoGraphApp.Interfaces
{
    /// <summary>
    /// Interface for Getting the app related properties
    /// </summary>
    public interface IAppInfo
    {
        /// <summary>
        /// Gets the installation date of the application.
        /// </summary>
        DateTime InstallDateTime();

        /// <summary>
        /// Gets the last update date of the application.
        /// </summary>
        DateTime UpdateDateTime();
    }
}
