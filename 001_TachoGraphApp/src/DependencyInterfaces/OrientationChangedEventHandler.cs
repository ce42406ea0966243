/*
 * Delegate signature for orientation change events, carrying OrientationChangedEventArgs.
 */
namespace TachoGraphApp.DependencyInterfaces
{
    public delegate void OrientationChangedEventHandler(object sender, OrientationChangedEventArgs e);
}
