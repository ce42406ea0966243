/*
 * Accepts a list of firmware upgrade command strings for the ZensaVio device.
 */
namespace TachoGraphApp.Interfaces
{
    using System.Collections.Generic;

    public interface IZensaVioFirmwareUpgradeCommand
    {
        void UpgradeZensaVioFirmware(List<string> firmwareUpgradeCommands);
    }
}
