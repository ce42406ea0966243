/*
 * Compresses a vehicle check image upload and sends it, returning a bool asynchronously.
 */
using System.Threading.Tasks;
using TachoGraphApp.Models.OperationLayerModel;

namespace TachoGraphApp.Interfaces
{
    public interface ICompressImageAndSend
    {
        Task<bool> SendCompressImage(VCImageUpload ImageUpload);
    }
}
