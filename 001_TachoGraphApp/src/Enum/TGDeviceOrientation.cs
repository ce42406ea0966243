using System;

namespace TachoGraphApp.Enum
{
    /// <summary>
    /// All the possible device orientations.
    /// </summary>
    public enum TGDeviceOrientation : uint
    {
        /// <summary>
        /// Each non-zero value is a single bit: Landscape 1, Portrait 2, LandscapeFlipped 4,
        /// PortraitFlipped 8.
        /// </summary>
        Undefined = 0,
        Portrait = 2,
        Landscape = 1,
        PortraitFlipped = 8,
        LandscapeFlipped = 4
    }

}
