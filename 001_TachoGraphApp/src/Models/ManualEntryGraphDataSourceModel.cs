/*
 * One slice of the manual-entry graph: an amount, the activity it belongs to, and its colour.
 */
using TachoGraphApp.Enum;
using TachoGraphApp.Utilities;
using Xamarin.Forms;

namespace TachoGraphApp.Models
{
    public class ManualEntryGraphDataSourceModel
    {
        public ManualEntryGraphDataSourceModel(double value, ActivityType activity, Color? color = null)
        {
            Value = value;
            CurrentActivity = activity;

            // Without an explicit colour, the colour comes from the activity through
            // Utility.GetManualEntryColorByActivity; a given colour overrides that lookup.
            if (color == null)
                ActivityColor = Utility.GetManualEntryColorByActivity(activity);
            else
                ActivityColor = color.Value;

        }

        public ActivityType CurrentActivity { get; set; }

        public double Value { get; private set; }

        public Color ActivityColor { get; private set; }
    }
}
