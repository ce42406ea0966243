/*
 * Moves a tabbed page's tab strip to the bottom by mirroring the renderer's view group vertically.
 * The tab strip and the page pager are then mirrored again, so their content still reads upright.
 * Because the base layout undoes this, it is applied again after every layout pass and every
 * property change. When the view becomes visible, the tab text takes the page's selected and
 * unselected colors, the selection indicator is made transparent and the tab captions are no
 * longer forced to upper case.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

using XFTabbedPage = Xamarin.Forms.TabbedPage;

[assembly: Xamarin.Forms.ExportRenderer(typeof(TachoGraphApp.CustomLayouts.BottomTabbedPage), typeof(TachoGraphApp.Droid.Renderers.BottomTabbedPageRenderer))]
namespace TachoGraphApp.Droid.Renderers
{
    public class BottomTabbedPageRenderer : TabbedPageRenderer
    {
        public BottomTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            InvertLayoutThroughScale();
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // without this, everything will be back to normal on EVERY layout call. 
            InvertLayoutThroughScale();
        }

        void InvertLayoutThroughScale()
        {
            try
            {
                // Flipping the container draws the top-placed TabLayout at the bottom. Flipping
                // each child back cancels the mirror on its own content.
                ViewGroup.ScaleY = -1;
                TabLayout tabLayout = null;
                ViewPager viewPager = null;

                // The children are found by type. If either is missing, the calls below throw and
                // the catch logs the exception.
                for (int i = 0; i < ChildCount; i++)
                {
                    var child = GetChildAt(i);
                    if (child is TabLayout)
                        tabLayout = (TabLayout)child;
                    else if (child is ViewPager)
                        viewPager = (ViewPager)child;
                }

                tabLayout.SetPadding(0, 0, 0, 0);
                tabLayout.TabGravity = TabLayout.GravityFill;

                tabLayout.ScaleY = viewPager.ScaleY = -1;


                viewPager.SetForegroundGravity(GravityFlags.Fill);
                // A negative top padding equal to the tab strip's height shifts the pager's
                // content by that height. MeasuredHeight is 0 before the first measure pass, so
                // nothing shifts until then.
                viewPager.SetPadding(0, -tabLayout.MeasuredHeight, 0, 0);
            }
            catch (Exception e)
            {
                ConsoleManager.WriteLine($"{e}");
            }
        }

        protected override void OnVisibilityChanged(Android.Views.View changedView, [Android.Runtime.GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);

            XFTabbedPage mainPage = Element;

            if (visibility == ViewStates.Visible)
            {
                // Looks up the tab strip by the layout id Resource.Id.tabs inside the view whose
                // visibility changed.
                TabLayout tabLayout = changedView.FindViewById<TabLayout>(Resource.Id.tabs);
                tabLayout.SetTabTextColors(mainPage.UnselectedTabColor.ToAndroid(),
                                                                 mainPage.SelectedTabColor.ToAndroid());
                tabLayout.SetSelectedTabIndicatorColor(Color.Transparent);
                // The TabLayout's first child is the strip that holds one view per tab. Each
                // TextView inside a tab view has all caps turned off.
                ViewGroup slidingTabStrip = (ViewGroup)tabLayout.GetChildAt(0);

                for (int i = 0, count = slidingTabStrip.ChildCount; i < count; i++)
                {
                    ViewGroup tabView = (ViewGroup)slidingTabStrip.GetChildAt(i);
                    for (int j = 0, innerTabCounts = tabView.ChildCount; j < innerTabCounts; j++)
                    {
                        if (tabView.GetChildAt(j) is TextView textView)
                        {
                            textView.SetAllCaps(false);
                        }
                    }
                }
            }
        }
    }
}
