namespace TachoGraphApp.DependencyInterfaces
{
    using System.Globalization;
    using Xamarin.Forms.Internals;

    /// <summary>
    /// Interface for getting the current culture information and set localization.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ILocalize
    {
        /// <summary>
        /// Gets the current culture information.
        /// </summary>
        /// <returns>The current culture information.</returns>
        CultureInfo GetCurrentCultureInfo();

        /// <summary>
        /// Set the current culture info.
        /// </summary>
        /// <param name="ci">Culture info instance.</param>
        void SetLocale(CultureInfo ci);

        /// <summary>
        /// Return time format is 24 hour or not 
        /// </summary>       
        bool Is24HourFormat();
    }
}
