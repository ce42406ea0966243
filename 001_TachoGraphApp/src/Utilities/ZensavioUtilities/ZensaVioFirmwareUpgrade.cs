using System;
using System.IO;
using System.Linq;
using TachoGraphApp.API;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Models;

namespace TachoGraphApp.Utilities.ZensavioUtilities
{
    /// <summary>
    /// Asks the back office whether a newer ZensaVio firmware exists for this adapter; if so the
    /// firmware file (the upgrade commands, one hex block a line) is downloaded and handed to the
    /// connected adapter through IZensaVioFirmwareUpgradeCommand.
    /// </summary>
    public class ZensaVioFirmwareUpgrade
    {
        /// <summary>
        /// The Flag of the back office's answer when a newer firmware is offered.
        /// </summary>
        const int UPGRADE_AVAILABLE = 1;

        readonly IZensaVioFirmwareUpgradeCommand command;

        public ZensaVioFirmwareUpgrade(IZensaVioFirmwareUpgradeCommand command)
        {
            this.command = command;
        }

        public async void CheckVersion(string serialNumber, string firmwareVersion)
        {
            try
            {
                var response = await APIManager.GetFirmwareVersionUpgradeAPI(new FirmwareUpgradeRequest
                {
                    MAC_Code = serialNumber,
                    Flag = firmwareVersion,
                    Key = App.UserInfo?.token
                });
                if (!(response[APIHelper.ERROR] is TGError error) || error.code != ErrorCode.SUCCESS)
                {
                    return;
                }
                var model = response[APIHelper.MODEL] as FirmwareUpgradeResponse;
                if (model == null || model.Flag != UPGRADE_AVAILABLE || string.IsNullOrWhiteSpace(model.Path))
                {
                    return;
                }
                var downloader = new FileDownloaderAPI();
                downloader.OnFileDownloaded += (sender, e) =>
                {
                    if (e.FileSaved && File.Exists(APIHelper.FIRMWARE_FILE_PATH))
                    {
                        command.UpgradeZensaVioFirmware(File.ReadAllLines(APIHelper.FIRMWARE_FILE_PATH)
                            .Select(line => line.Trim()).Where(line => line.Length > 0).ToList());
                    }
                };
                downloader.DownloadFile(model.Path);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }
    }
}
