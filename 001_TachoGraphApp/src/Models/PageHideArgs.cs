/*
 * Event arguments that carry a single MasterPages value, stored as HidePage.
 */
using System;

namespace TachoGraphApp.Models
{
    public class PageHideArgs : EventArgs
    {
       
        public PageHideArgs(MasterPages hidepage)
        {
            HidePage = hidepage;
        }
        public MasterPages HidePage { get; set; }
    }
}
