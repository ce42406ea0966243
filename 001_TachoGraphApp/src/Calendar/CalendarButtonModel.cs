/*
 * Holds the state behind one calendar day button: its date, enabled flag, type and style, plus the
 * day's summary, vehicles and driver activities. GetButtonStyle maps a ButtonType to a style from
 * the application resources.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TachoGraphApp.Models;
using Xamarin.Forms;

namespace TachoGraphApp.Calendar{
    public class CalendarButtonModel
    {
        public bool BM_Enabled { get; set; } = true;
        public ButtonType BM_Type { get; set; } = ButtonType.NORMAL;
        /// <summary>
        /// Read from Application.Current resources when the object is built, so the app resources
        /// must already be loaded; the as cast yields null for a non-Style entry, and changing
        /// BM_Type does not update this value.
        /// </summary>
        public Style BM_Style { get; set; } = Xamarin.Forms.Application.Current.Resources["cal_button_normal_style"] as Style;
        /// <summary>
        /// Creates an empty summary and empty collections so callers can add to them without null
        /// checks.
        /// </summary>
        public CalendarButtonModel (DateTime date)
        {
            BM_Date = date;
            Summary = new CalendarSummary();
            VehicleList = new ObservableCollection<VehicleDetail>();
            AllDriverActivityDetailList = new List<DriverActivityDetails>();
        }
        public DateTime BM_Date { get; set; }
        /// <summary>
        /// Returns null for any ButtonType not listed here.
        /// </summary>
        public static Xamarin.Forms.Style GetButtonStyle(ButtonType buttonType)
        {
            Xamarin.Forms.Style theStyle = null;
            switch (buttonType)
            {
                case ButtonType.NORMAL:
                    theStyle = Xamarin.Forms.Application.Current.Resources["cal_button_normal_style"] as Style;
                    break;
                case ButtonType.FILLED:
                    theStyle = Xamarin.Forms.Application.Current.Resources["cal_button_filled_style"] as Style;
                    break;
                case ButtonType.BORDERED:
                    theStyle = Xamarin.Forms.Application.Current.Resources["cal_button_bordered_style"] as Style;
                    break;
                case ButtonType.DISABLED:
                    // DISABLED maps to the hidden style.
                    theStyle = Xamarin.Forms.Application.Current.Resources["cal_button_hidden_style"] as Style;
                    break;
                default:
                    break;
            }
            return theStyle;
        }

        public string Data { get; set; }
        public bool IsDriving { get; set; }
        public CalendarSummary Summary { get; set; }
        public ObservableCollection<VehicleDetail> VehicleList{ get; set; }
        public List<DriverActivityDetails> AllDriverActivityDetailList { get; set; }
    }
}
