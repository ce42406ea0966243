/*
 * Listener handed a TGLocation on each location update.
 */
using TachoGraphApp.Models.OperationLayerModel;

namespace TachoGraphApp.Interfaces
{
    public interface ILocationHandler
    {
        void OnLocationUpdate(TGLocation location);
    }
}
