/*
 * Content page that stores a bindable flag, off by default and flowing one way from its source,
 * and an action, which together let the back button be overridden. The page only holds these
 * values.
 */
using Xamarin.Forms;
using System;

namespace TachoGraphApp.CustomLayouts
{
    public class BackButtonOverridePage : ContentPage
    {
        public static readonly BindableProperty EnableBackButtonOverrideProperty = BindableProperty.Create("EnableBackButtonOverride", typeof(bool), typeof(BackButtonOverridePage), false, BindingMode.OneWay);

        public Action CustomBackButtonAction { get; set; }
        public bool EnableBackButtonOverride
        {
            get => (bool)GetValue(EnableBackButtonOverrideProperty);
            set => SetValue(EnableBackButtonOverrideProperty, value);
        }
    }
}
