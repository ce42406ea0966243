/*
 * Reports the installed and latest version numbers, says whether the app is current, and opens its
 * store listing.
 */
using System.Threading.Tasks;

namespace TachoGraphApp.DependencyInterfaces
{
    public interface IVersionCheck
    {
        string InstalledVersionNumber { get; }

        Task<bool> IsAppHavingLatestVersion();

        Task<string> GetLatestVersionNumber();

        void OpenAppInStoreAsync();
    }
}
