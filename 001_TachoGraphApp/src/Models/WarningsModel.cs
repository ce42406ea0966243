/*
 * Carries one warning row for display: the message text, an icon source and a box-view visibility
 * flag passed in as hrVisibility.
 */
namespace TachoGraphApp.Models
{
    public class WarningsModel
    {
        public WarningsModel(string message, string icon, bool hrVisibility)
        {
            Warning = message;
            IconSource = icon;
            BoxViewVisibility = hrVisibility;
        }
        public string Warning { get; set; }

        public string IconSource { get; set; }

        public bool BoxViewVisibility { get; set; }
    }
}
