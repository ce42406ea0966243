namespace TachoGraphApp.Calendar
{
    /// <summary>
    /// Date type enum.
    /// </summary>
    public enum DateTypeEnum
    {
        /// <summary>
        /// Values run from 0 to 2 in declaration order, so Normal is the default.
        /// </summary>
        Normal,
        Month,
        Year
    }

}
