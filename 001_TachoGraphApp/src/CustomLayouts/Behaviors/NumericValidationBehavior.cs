// Entry behaviour that keeps digits only: any other character typed is taken out again.
using System.Linq;
using Xamarin.Forms;

namespace TachoGraphApp.CustomLayouts.Behaviors
{
    public class NumericValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private static void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the entry leaves nothing to filter.
            if (string.IsNullOrEmpty(e.NewTextValue))
                return;
            // char.IsDigit also accepts non-ASCII decimal digits. For example, "12a3" becomes
            // "123".
            var digits = new string(e.NewTextValue.Where(char.IsDigit).ToArray());
            // Setting Text raises TextChanged again. The second pass finds only digits and stops,
            // so the comparison prevents an endless loop.
            if (digits != e.NewTextValue)
                ((Entry)sender).Text = digits;
        }
    }
}
