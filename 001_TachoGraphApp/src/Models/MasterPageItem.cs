using System;
using System.ComponentModel;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// One entry of the side menu: the page it opens and how it is shown. The title changes with
    /// the connection state, so it is announced.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class MasterPageItem : INotifyPropertyChanged
    {
        public MasterPages PageId { get; set; }

        private string title;
        public string Title
        {
            get => title;
            set { title = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title))); }
        }

        public string Icon { get; set; }

        public Type TargetType { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
