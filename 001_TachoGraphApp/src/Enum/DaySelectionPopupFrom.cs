namespace TachoGraphApp.Enum
{
    // Enum is created to display the title of Print-outs on separate popup page for each function of "Print" everything. 
    public enum DaySelectionPopupFrom
    {
        /// <summary>
        /// Values follow declaration order, so OnDay is 0 and the default.
        /// </summary>
        OnDay,
        OnEventsAndFaults,
        OnEvent,
        OnTechnicalData,
        OnVDiagram,
        OnGraphicalActivity
    }
}
