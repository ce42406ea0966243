/*
 * Groups three TimeSpan reconnect values; nothing here orders or checks them.
 */
using System;

namespace TachoGraphApp.Models
{
    public class ReconnectModel
    {
        public TimeSpan Reconnect_First { get; set; }
        public TimeSpan Reconnect_Second { get; set; }
        public TimeSpan Reconnect_Third { get; set; }
    }
}
