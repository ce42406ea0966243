namespace TachoGraphApp.Calendar
{
    /// <summary>
    /// Button type.
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// Values follow declaration order, from FILLED at 0 to DISABLED at 3.
        /// </summary>
        FILLED,
        BORDERED,
        NORMAL,
        DISABLED
    };

}
