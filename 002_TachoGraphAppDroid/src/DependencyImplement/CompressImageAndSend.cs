/*
 * Re-encodes a vehicle check image at full quality into a file beside the original image path. It
 * then posts that file as multipart form data, together with the key, image name and vehicle check
 * ID. The result is true only when the server answers HTTP 200 and the JSON body carries Result
 * equal to 1, and any exception in the upload step gives false. Loading and writing the bitmap
 * happen before the try block, so failures there reach the caller.
 */
using System;
using System.Threading.Tasks;
using TachoGraphApp.Droid.DependencyImplement;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using TachoGraphApp.Enum;
using TachoGraphApp.Interfaces;
using TachoGraphApp.Models.OperationLayerModel;
using System.IO;
using RestSharp;
using Newtonsoft.Json;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(TachoGraphApp.Droid.DependencyImplement.CompressImageAndSend))]
namespace TachoGraphApp.Droid.DependencyImplement
{
    class CompressImageAndSend : ICompressImageAndSend
    {
        public async Task<bool> SendCompressImage(VCImageUpload ImageUpload)
        {
            bool success = false;

            Android.Graphics.Bitmap img = await new StreamImagesourceHandler().LoadImageAsync(ImageUpload.Source,
                MainActivity.Instance);

            // Keeps everything up to and including the last slash, so "/files/checks/img1.jpg"
            // gives "/files/checks/". With no slash, LastIndexOf returns -1, the substring is
            // empty, and the file is written under ImageName alone, relative to the working
            // directory.
            var path = ImageUpload.ImagePath.Substring(0, ImageUpload.ImagePath.LastIndexOf("/")+1);
            String savedImageFilename = Path.Combine(path, ImageUpload.ImageName);

            // FileMode.Create overwrites any file of that name, and the using block closes the
            // stream before AddFile reads the file for upload.
            using (var outputStream = new FileStream(savedImageFilename, FileMode.Create))
            {
                // Only a .png extension, in any letter case, gives PNG; everything else, including
                // a name without an extension, is written as JPEG.
                if (Path.GetExtension(ImageUpload.ImageName).ToLower() == ".png")
                {
                    await img.CompressAsync(Android.Graphics.Bitmap.CompressFormat.Png, 100, outputStream);
                }
                else
                {
                    await img.CompressAsync(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, outputStream);
                }
            }

            try
            {
                var client = new RestClient("https://www.fleet-portal.example/fleetservices/mobility/account/UploadVehicleCheckImageNew");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                var _boundary = "--------------------------" + DateTime.Now.Ticks.ToString("x");
                request.AddHeader("Content-Type", "multipart/form-data; boundary=" + _boundary);
                request.AddFile("Image", savedImageFilename);
                request.AddParameter("key", ImageUpload.key);
                request.AddParameter("ImageName", ImageUpload.ImageName);
                request.AddParameter("VehicleCheckID", ImageUpload.VehicleCheckID);


                // ExecuteAsync is awaited, so the current thread is not blocked while the upload runs.
                var response = await client.ExecuteAsync<VehicleCheckImageUploadResponse>(request);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Console.WriteLine(response.Content);

                    // The raw body is parsed again here. A non-200 status, or a Result other than
                    // 1, leaves success false.
                    var responseObj = JsonConvert.DeserializeObject<VehicleCheckImageUploadResponse>(response.Content);
                    if (responseObj.Result == 1)
                    {
                        success = true;
                    }
                    else
                    {
                        success = false;
                    }
                }
            }
            catch (Exception exWebApiCall)
            {
                success = false;
            }

            return success;
        }
    }
}
