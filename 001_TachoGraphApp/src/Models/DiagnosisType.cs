/*
 * Diagnosis categories DTCO, DRIVER, SMART_LINK and TIS_WEB, numbered 0 to 3.
 */
namespace TachoGraphApp.Models
{
    public enum DiagnosisType
    {
        DTCO,
        DRIVER,
        SMART_LINK,
        TIS_WEB
    }
}
