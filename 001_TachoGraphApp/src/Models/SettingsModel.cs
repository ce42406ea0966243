/*
 * Groups settings rows under one header; the child collection starts empty rather than null.
 */
using System.Collections.ObjectModel;

namespace TachoGraphApp.Models
{
    public class SettingsModel
    {
        public string Header { get; set; }

        public ObservableCollection<SettingsChildClass> settingsChildClasses { get; set; } = new ObservableCollection<SettingsChildClass>();

    }
}
