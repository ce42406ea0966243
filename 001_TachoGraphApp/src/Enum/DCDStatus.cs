namespace TachoGraphApp.Enum
{
    /// <summary>
    /// Result of the last driver card download; None until one has run.
    /// </summary>
    public enum DCDStatus
    {
        None,
        Success,
        Failed
    }
}
