using System;

namespace TachoGraphApp.UserControls
{
    /// <summary>
    /// Interface to send the user selected time for time picker user control. 
    /// </summary>
    public interface ITimePickerHandler
    {
        /// <summary>
        /// Method to set the user seleceted time.
        /// </summary>
        void GetPickerTime(TimeSpan span);
    }
}
