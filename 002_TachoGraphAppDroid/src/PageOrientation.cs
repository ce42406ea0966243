namespace TachoGraphApp.Droid
{
    /// <summary>
    /// Specifies the device's orientation.
    /// </summary>
    public enum PageOrientation
    {
        /// <summary>
        /// Explicit values keep the numbers stable if stored or compared as integers.
        /// </summary>
        Landscape = 0,
        Portrait = 1
    }
}
