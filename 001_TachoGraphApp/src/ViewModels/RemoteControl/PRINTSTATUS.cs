namespace TachoGraphApp.ViewModels.RemoteControl
{
    /// <summary>
    /// What the printout dialog was opened for (the Status of the print view models; 0 is none):
    /// a full printout or a printout of one selected day.
    /// </summary>
    public static class PRINTSTATUS
    {
        public const int PRINT = 1;
        public const int DAYPRINT = 2;
    }
}
