/*
 * Receives a picked time as hours, minutes and seconds, plus an attempt value.
 */
namespace TachoGraphApp.PopupPages
{
    public interface ITimePickerhandler
    {
        void GetTime(int attempt, int hrs, int mins, int secs);
    }
}
