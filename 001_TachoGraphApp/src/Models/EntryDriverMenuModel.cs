/*
 * Plain data for one row of a driver-entry menu: id, names, arrow image, command and visibility.
 * No property notifies a bound view when it changes.
 */
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    [Preserve(AllMembers=true)]

    public class EntryDriverMenuModel
    {
        public int MenuId { get; set; }

        public string MenuName { get; set; }

        public string SelectedCountryName { get; set; }

        public string ArrowImage { get; set; }

        public ICommand MenuCommandBinding { get; set; }

        public bool IsVisible { get; set; }
    }
}
