namespace TachoGraphApp.Views.RemoteControl
{
    using TachoGraphApp.ViewModels.RemoteControl;

    /// <summary>
    /// Interface to calulate progress angle
    /// </summary>
    public interface ICircularProgressHandler
    {
        /// <summary>
        /// This returns void, so the result must be applied to or through the passed model.
        /// </summary>
        void CalculateCircularProgressAngle(PrintProgressModel model);
    }
}
