/*
 * Shows toasts through the shared custom layout held by MainActivity rather than the default toast
 * view. Each call writes the message into that view's text field and styles it from the app's
 * ToastBackgroundColor and ToastTextColor resources, falling back to black when a resource is not
 * a Xamarin.Forms Color. Long and short toasts differ only in duration, and any failure is logged
 * instead of thrown.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.InputMethodServices;
using Android.Views;
using Android.Widget;
using TachoGraphApp.DependencyInterfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.Widget.TextView;
using Android.Views.InputMethods;
using Android.Runtime;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.Droid.DependencyImplement.ToastMessageAndroid))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class ToastMessageAndroid : IToastMessage
    {
        private readonly string ToastBackgroundColor = "ToastBackgroundColor";
        private readonly string ToastTextColor = "ToastTextColor";

        public void ToastLong(string message)
        {
            CreateToast(message, ToastLength.Long);
        }
        public void ToastShort(string message)
        {
            CreateToast(message, ToastLength.Short);
        }

        void CreateToast(string message, ToastLength length)
        {
            try
            {
                // The same view instance is reused for every toast; without it the call returns
                // silently.
                Android.Views.View view = MainActivity.toast_view;
                if (view == null)
                {
                    return;
                }
                var text = view.FindViewById<TextView>(Resource.Id.toast_text);
                text.Text = message;

                var toast = new Toast(Android.App.Application.Context)
                {
                    Duration = length,
                    View = view
                };

                var color = new Color();
                color = Color.Black;
                // The "is Color" check means a missing or non-Color resource falls back to a plain
                // black rectangle.
                if (Xamarin.Forms.Application.Current.Resources[ToastBackgroundColor] is Xamarin.Forms.Color)
                {
                    GradientDrawable shape = new GradientDrawable();
                    // Eight values give each of the four corners an x and y radius of 20 pixels.
                    shape.SetCornerRadii(new float[] { 20, 20, 20, 20, 20, 20, 20, 20 });
                    color = (Color)Xamarin.Forms.Application.Current.Resources[ToastBackgroundColor];
                    shape.SetColor(color.ToAndroid().ToArgb());
                    view.SetBackground(shape);
                }
                else
                {
                    view.SetBackgroundColor(Android.Graphics.Color.Black);
                }
                if (text != null)
                {
                    // Padding is in raw pixels, not density-independent units.
                    text.SetPadding(15, 15, 15, 15);
                    if (Xamarin.Forms.Application.Current.Resources[ToastTextColor] is Xamarin.Forms.Color)
                    {
                        var textcolor = (Color)Xamarin.Forms.Application.Current.Resources[ToastTextColor];
                        text.SetTextColor(textcolor.ToAndroid());
                    }
                    else
                    {
                        text.SetTextColor(Android.Graphics.Color.Black);
                    }
                }
                if (toast != null)
                {
                    toast.Show();
                }
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }
    }
}
