/*
 * Internal timer callback taking one state object, visible only inside this assembly.
 */
namespace TachoGraphApp.Utilities
{
    internal delegate void TimerCallback(object state);
}
