/*
 * Reply modes numbered 0 to 12 in declared order; NULL is an ordinary member with the value 11.
 */
namespace TachoGraphApp.ViewModels
{
    public enum ReplyMode
    {
        SEQMODE,
        MANMODE,
        VDOMODE,
        HMIMODE,
        CALMODE,
        MANUALPINGMODE,
        GENERALMODE,
        VEHICLEDATAMODE,
        DCD,
        WARNING,
        CHANGEACTIVITY,
        NULL,
        CCOREAD
    };
}
