namespace TachoGraphApp.DependencyInterfaces
{
    /// <summary>
    /// Abstraction class for performing Toast operations on platforms.
    /// </summary>
    public interface IToastMessage
    {
        /// <summary>
        /// Displays long duration toast
        /// </summary>
        /// <param name="message">Toast message</param>
        void ToastLong(string message);

        /// <summary>
        /// Displays short duration Toast
        /// </summary>
        /// <param name="message">Toast message</param>
        void ToastShort(string message);
    }

}
