using System.Windows.Input;
using Xamarin.Forms;

namespace TachoGraphApp.Models
{
    public class RemoteControlMenuModel
    {
        /// <summary>
        /// Items are enabled unless told otherwise. The title style is passed in, so menus can give
        /// disabled items a different look.
        /// </summary>
        public RemoteControlMenuModel(string menuTitle, string menuImage, ICommand bindingMenuCommand, Xamarin.Forms.Style menuTitleStyle, bool isEnabled = true)
        {
            MenuTitle = menuTitle;
            MenuImage = menuImage;
            BindingMenuCommand = bindingMenuCommand;
            MenuTitleStyle = menuTitleStyle;
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Gets or sets the menu title.
        /// </summary>
        /// <value>The menu title.</value>
        public string MenuTitle { get; set; }

        /// <summary>
        /// Gets or sets the menu image.
        /// </summary>
        /// <value>The menu image.</value>
        public string MenuImage { get; set; }

        /// <summary>
        /// Gets or sets the binding menu command.
        /// </summary>
        /// <value>The binding menu command.</value>
        public ICommand BindingMenuCommand { get; set; }
        /// <summary>
        /// The initializer is always replaced by the constructor argument.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
        public Style MenuTitleStyle { get; set; }
    }
}
