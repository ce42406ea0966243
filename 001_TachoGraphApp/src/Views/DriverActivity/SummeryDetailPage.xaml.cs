/*
 * Shows the details of one calendar entry by making the passed model the page's binding context.
 */
using TachoGraphApp.Calendar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TachoGraphApp.Views.DriverActivity
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummeryDetailPage : ContentPage
    {
        CalendarButtonModel CalendarButtonModel;
        public SummeryDetailPage(CalendarButtonModel _CalendarButtonModel)
        {
            InitializeComponent();
            CalendarButtonModel = _CalendarButtonModel;
            BindingContext = CalendarButtonModel;

            bool IsShowList = true;
            // A null list counts the same as an empty one, so the list label is hidden in both
            // cases.
            if(CalendarButtonModel.AllDriverActivityDetailList==null || CalendarButtonModel.AllDriverActivityDetailList.Count<=0)
            {
                IsShowList = false;
            }
            
            lbl_list_view.IsVisible = IsShowList;
            // Both the scroll view and the page content are stretched to fill the page's width.
            summary_scroll_view.HorizontalOptions = LayoutOptions.FillAndExpand;
            Content.HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
