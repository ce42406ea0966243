using TachoGraphApp.Localisation;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// The TGError for an ErrorCode, with the text the driver is shown.
    /// </summary>
    public static class APIError
    {
        public static TGError GetError(int code)
        {
            switch (code)
            {
                case ErrorCode.SUCCESS:
                    return new TGError(code);
                case ErrorCode.NO_INTERNET:
                    return new TGError(TranslateExtension.ProvideValue("slow_internet_or_no_internet"), code);
                default:
                    return new TGError(TranslateExtension.ProvideValue("unknown_error"), code);
            }
        }
    }
}
