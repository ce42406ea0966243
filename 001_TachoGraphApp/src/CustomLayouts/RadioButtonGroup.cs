/*
 * Lays out RadioButton controls in a StackLayout and ties their checked state to one selected
 * number. Assigning ItemsSource rebuilds the children, numbers each button from zero and attaches
 * a tap recognizer; a tap writes the button's number into SelectedIndex. Changing SelectedIndex
 * checks the button with that number and unchecks all others. Because SelectedIndex binds two-way,
 * a tap also flows back to a bound source.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TachoGraphApp.UserControls;
using Xamarin.Forms;
using RadioButton = TachoGraphApp.UserControls.RadioButton;

namespace TachoGraphApp.CustomLayouts
{
    public class RadioButtonGroup : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(ObservableCollection<RadioButton>), typeof(RadioButtonGroup), null, BindingMode.OneWay, propertyChanged: (bindableObject, oldValue, newValue) => OnItemsSourceChanged(bindableObject, oldValue, newValue));

        /// <summary>
        /// Starts at -1, meaning nothing selected; OnSelectedIndexChanged ignores -1, so resetting
        /// to -1 leaves the current check marks as they are.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(RadioButtonGroup), -1, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => OnSelectedIndexChanged(bindable, (int)oldValue, (int)newValue));


        public ObservableCollection<RadioButton> Items = new ObservableCollection<RadioButton>();
        static TapGestureRecognizer RadioButtonTapped;
        /// <summary>
        /// The sender is the tapped button, and its RadioButtonId becomes SelectedIndex. Tapping
        /// the button already selected sets an equal value, so no change callback runs.
        /// </summary>
        void RadioButtonTappedTapped(object sender, EventArgs e)
        {
            try
            {
                if (sender is RadioButton)
                {
                    this.SelectedIndex = (sender as RadioButton).RadioButtonId;
                }
            }
            catch (Exception)
            {
            }
        }
        public ObservableCollection<RadioButton> ItemsSource
        {
            get { return (ObservableCollection<RadioButton>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        static void OnSelectedIndexChanged(BindableObject bindable, int oldvalue, int newvalue)
        {
            if (newvalue == -1)
            {
                return;
            }
            var radioButtonGroup = bindable as RadioButtonGroup;
            if (radioButtonGroup == null)
            {
                return;
            }
            // Finds the button by id, not by list position; a number with no matching id, such as
            // 5 in a three-button group, returns before any check state changes.
            var selectedRadioButton = radioButtonGroup.ItemsSource.FirstOrDefault(f => f.RadioButtonId == newvalue);
            if (selectedRadioButton == null)
            {
                return;
            }

            selectedRadioButton.IsChecked = true;

            foreach (var button in radioButtonGroup.ItemsSource.Where(button => button.RadioButtonId != newvalue))
            {
                button.IsChecked = false;
            }
        }
       
        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radioButtonGroup = bindable as RadioButtonGroup;
            var stackLayout = radioButtonGroup as StackLayout;
            radioButtonGroup.Children.Clear();
            var i = 0;
            foreach (RadioButton item in radioButtonGroup.ItemsSource)
            {
                // Ids follow list order: three buttons get 0, 1 and 2, the values SelectedIndex
                // can then select.
                item.RadioButtonId = i++;
                var tapped = new TapGestureRecognizer();
                tapped.Tapped += radioButtonGroup.RadioButtonTappedTapped;
                item.GestureRecognizers.Add(tapped);
                radioButtonGroup.Items.Add(item);
                stackLayout.Children.Add(item);
            }
        }
    }
}
