using System.Diagnostics;
using GalaSoft.MvvmLight.Ioc;
using TachoGraphApp.Utilities;

namespace TachoGraphApp
{
    /// <summary>
    /// The app's log line: always to the debug output (the device log), and to the log file of
    /// ILogService while the driver has switched logging on in the settings.
    /// </summary>
    public static class ConsoleManager
    {
        public static void WriteLine(string message)
        {
            Debug.WriteLine(message);
            if (PreferencesUtil.IsLogsEnabled && SimpleIoc.Default.IsRegistered<ILogService>())
            {
                SimpleIoc.Default.GetInstance<ILogService>().Info(message);
            }
        }
    }
}
