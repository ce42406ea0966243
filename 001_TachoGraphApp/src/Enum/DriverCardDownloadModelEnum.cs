/*
 * Keys for driver card download fields: last, next and next planned date, and status.
 */
using System;

namespace TachoGraphApp.Enum
{
    public enum DriverCardDownloadModelEnum
    {
        LAST_DOWNLOAD_DATE,
        NEXT_DOWNLOAD_DATE,
        NEXT_PLANNED_DOWNLOAD_DATE,
        DOWNLOAD_STATUS
    }
}
