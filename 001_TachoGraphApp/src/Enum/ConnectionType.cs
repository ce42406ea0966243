/*
 * Connection states; NA is 0, so it is the value an unset field holds.
 */
using System;

namespace TachoGraphApp.Enum
{
    public enum ConnectionType
    {
        NA,
        OFFLINE,
        ONLINE
    }
}
