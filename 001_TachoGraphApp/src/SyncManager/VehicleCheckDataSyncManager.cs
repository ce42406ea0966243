/*
 * Uploads vehicle check data parked in preferences as JSON, then its images. If check data is
 * stored it is sent first; on a successful reply the stored data is cleared, the returned
 * VehicleCheckID is stamped onto each stored image, and the images are uploaded. Otherwise the
 * stored images alone are uploaded. Images go up in parallel and only the failed ones are written
 * back, so a later run retries just the remainder. Errors are logged and swallowed, SyncContent
 * always returns null, and the cancellation token is not consulted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using TachoGraphApp.API;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Models;
using TachoGraphApp.Models.OperationLayerModel;
using TachoGraphApp.OfflineDatabase;
using TachoGraphApp.Utilities;

using Newtonsoft.Json;

using Device = Xamarin.Forms.Device;

namespace TachoGraphApp.SyncManager
{
    public class VehicleCheckDataSyncManager : ISyncManager
    {
        public async Task<Dictionary<string, object>> SyncContent(CancellationToken cancellationToken)
        {
            try
            {
                // Check data takes priority, and images are handled here on their own only when no
                // check data is pending; with check data present they wait for its upload to
                // supply the VehicleCheckID.
                if (!string.IsNullOrWhiteSpace(PreferencesUtil.VehicleCheckData))
                {
                    VehicleCheckData vehicleCheckData = JsonConvert.DeserializeObject<VehicleCheckData>(PreferencesUtil.VehicleCheckData);
                    await UploadVehicleCheckDataAsync(vehicleCheckData).ConfigureAwait(false);
                }
                else if (!string.IsNullOrWhiteSpace(PreferencesUtil.VehicleCheckImageData))
                {
                    List<VCImageUpload> vCImages = JsonConvert.DeserializeObject<List<VCImageUpload>>(PreferencesUtil.VehicleCheckImageData);
                    await UploadVehicleCheckImagesAsync(vCImages).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }

            return null;
        }

        private async Task UploadVehicleCheckDataAsync(VehicleCheckData vehicleCheckData)
        {
            if (vehicleCheckData is null)
            {
                return;
            }

            try
            {
                Dictionary<string, object> vResult = await Task.Run(() =>
                {
                    return APIManager.VCUpdateCheckPointDataAPI(vehicleCheckData);
                }).ConfigureAwait(false);

                if (vResult is null)
                {
                    return;
                }

                // Success is signalled by an ERROR entry whose TGError code is 0, so a reply
                // without that entry counts as a failure and the data stays stored.
                if (!vResult.ContainsKey("ERROR"))
                {
                    return;
                }

                var error = vResult["ERROR"] as TGError;

                // A null TGError is let through, and the reply is then judged only by its MODEL.
                if (error != null && error.code != 0)
                {
                    return;
                }

                VehicleCheckRequestResponse response = null;

                if (vResult.ContainsKey("MODEL"))
                {
                    response = vResult["MODEL"] as VehicleCheckRequestResponse;
                }

                if (response == null)
                {
                    return;
                }

                // Only Result 1 clears the stored check data; any other value leaves it for the
                // next run.
                if (response.Result == 1)
                {
                    PreferencesUtil.VehicleCheckData = string.Empty;

                    if (!String.IsNullOrWhiteSpace(PreferencesUtil.VehicleCheckImageData))
                    {
                        List<VCImageUpload> imageList = JsonConvert.DeserializeObject<List<VCImageUpload>>(PreferencesUtil.VehicleCheckImageData);

                        if (imageList != null)
                        {
                            // Every stored image gets the VehicleCheckID from this response before
                            // upload.
                            imageList.ForEach((VCImageUpload vci) =>
                            {
                                vci.VehicleCheckID = response.VehicleCheckID;
                            });

                            await UploadVehicleCheckImagesAsync(imageList).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        private async Task UploadVehicleCheckImagesAsync(List<VCImageUpload> VCImageList)
        {
            if (VCImageList is null)
            {
                return;
            }

            if (VCImageList.Count <= 0)
            {
                return;
            }

            try
            {
                // Task.WhenAll returns results in the same order as the input list, which the
                // removal loop below relies on.
                bool[] imageUploadStatus = await Task.WhenAll(VCImageList.Select((VCImageUpload VCI) =>
                {
                    return UploadVehicleCheckImageAsync(VCI);
                }).ToList()).ConfigureAwait(false);

                // The index follows the shrinking list: after a removal the next item slides into
                // the same slot. For example, statuses [true, false, true] on [a, b, c] remove a
                // at 0, keep b and move to 1, then remove c at 1, leaving [b].
                int index = 0;
                foreach (bool itemStatus in imageUploadStatus)
                {
                    if (itemStatus)
                    {
                        VCImageList.RemoveAt(index);
                    }
                    else
                    {
                        index = index + 1;
                    }
                }

                // Only failed images are saved back; an empty list clears the stored value, so
                // TGSyncManager's connectivity handler no longer finds image data pending.
                if (VCImageList.Count > 0)
                {
                    PreferencesUtil.VehicleCheckImageData = JsonConvert.SerializeObject(VCImageList);
                }
                else
                {
                    PreferencesUtil.VehicleCheckImageData = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }
        }

        /// <summary>
        /// Returns true only for a reply that has an ERROR entry with a null TGError or code 0, a
        /// VehicleCheckRequestResponse model and Result 1. Null input, any other reply or an
        /// exception gives false.
        /// </summary>
        private async Task<bool> UploadVehicleCheckImageAsync(VCImageUpload ImageUpload)
        {
            if (ImageUpload is null)
            {
                return false;
            }

            try
            {
                Dictionary<string, object> vResult = await Task.Run(() =>
                {
                    return APIManager.VehicleCheckUploadImageAPI(ImageUpload);
                }).ConfigureAwait(false);

                if (vResult is null)
                {
                    return false;
                }

                if (!vResult.ContainsKey("ERROR"))
                {
                    return false;
                }

                var error = vResult["ERROR"] as TGError;

                if (error != null && error.code != 0)
                {
                    return false;
                }

                VehicleCheckRequestResponse response = null;

                if (vResult.ContainsKey("MODEL"))
                {
                    response = vResult["MODEL"] as VehicleCheckRequestResponse;
                }

                if (response == null)
                {
                    return false;
                }

                if (response.Result != 1)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteLine($"{ex}");
            }

            return false;
        }
    }
}
