/*
 * Describes one dashboard tile: which menu it is, its title, image and command, whether it is
 * shown, and an optional coloured badge. Visibility, badge colour, badge flag and flex basis raise
 * PropertyChanged on every assignment, even with an unchanged value, so a tile can be hidden or
 * rebadged after creation; title, image, type and command do not notify.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TachoGraphApp.Models
{
    [Preserve(AllMembers = true)]
    public class DashboardMenuModel : INotifyPropertyChanged
    {
        public DashboardMenuModel(MenuType menuType, string menuTitle, string menuImage, ICommand bindingMenuCommand,
           bool isEnabled,
           bool isBadgeShow = false,
           Color? badgeColor = null)
        {
            MenuType = menuType;
            MenuTitle = menuTitle;
            MenuImage = menuImage;
            // The isEnabled argument controls visibility, not interaction: it is stored in
            // IsVisible.
            IsVisible = isEnabled;
            IsBadgeShow = isBadgeShow;
            BindingMenuCommand = bindingMenuCommand;
            // The flex basis sets how much row width each tile takes in a wrapping layout: 50%
            // gives two tiles per row on phones, 33% gives three on tablets and every other idiom.
            FlexLayoutMenuBasis = Device.Idiom == TargetIdiom.Phone ? "50%" : "33%";
            // With no badge colour given, the badge is transparent, which replaces the
            // Color.Default field initializer.
            BadgeColor = badgeColor == null ? Color.Transparent : badgeColor.Value;
        }

        /// <summary>
        /// Gets or sets the type of the menu.
        /// </summary>
        /// <value>The type of the menu.</value>
        public MenuType MenuType { get; set; }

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
        /// Backing store for IsVisible; it is a private auto-property rather than a field, which
        /// behaves the same way here.
        /// </summary>
        private bool isVisible { get; set; }
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged();
            }
        }

        Color badgeColor = Color.Default;
        public Color BadgeColor
        {
            get { return badgeColor; }
            set
            {
                badgeColor = value;
                OnPropertyChanged();
            }
        }

        bool isBadgeShow;
        public bool IsBadgeShow
        {
            get { return isBadgeShow; }
            set
            {
                isBadgeShow = value;
                OnPropertyChanged();
            }
        }

        string flexLayoutMenuBasis;
        public string FlexLayoutMenuBasis
        {
            get { return flexLayoutMenuBasis; }
            set
            {
                flexLayoutMenuBasis = value;
                OnPropertyChanged();
            }
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string PropertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
        #endregion
    }
}
