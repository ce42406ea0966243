namespace TachoGraphApp.Utilities.ZensavioUtilities
{
    /// <summary>
    /// The background read that runs next (App.nextService): the warning/event read, then the
    /// QUARIREX counter read.
    /// </summary>
    public static class ReadCommands
    {
        public const int NONE = 0;
        public const int Event = 1;
        public const int QUARIREX = 2;
    }

    /// <summary>
    /// The background read that holds the link now (App.currService).
    /// </summary>
    public enum ServiceCall
    {
        NONE = 0
    }
}
