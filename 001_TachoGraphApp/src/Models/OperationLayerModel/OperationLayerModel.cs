/*
 * Property-only data classes for the app's server calls: login parameters, a device location
 * snapshot, vehicle check image upload and download, check history, and vehicle registration
 * lookups. TGLocation is the only class with code: its constructor fills its properties and
 * ToString formats them.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TachoGraphApp.Models.OperationLayerModel
{
    public class LoginParameter
    {
        public string userId { get; set; }
        public string password { get; set; }
        public string accountName { get; set; }
        public byte CallFrom { get; set; }
        public string MobileAppVersion { get; set; }
        public string MobileOSName { get; set; }
        public string MobileOSVersion { get; set; }
    }

    public class TGLocation
    {
        public double Accuracy { get; set; }
        public double Altitude { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public double Course { get; set; }
        public double Speed { get; set; }
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Arguments come as accuracy, altitude, longitude, latitude, course, speed, time, with
        /// longitude ahead of latitude; since all are doubles, a swapped order still compiles.
        /// </summary>
        public TGLocation(double acc, double alt, double lng, double ltd, double cors, double spd, DateTime dt)
        {
            Accuracy = acc;
            Altitude = alt;

            Longitude = lng;
            Latitude = ltd;
            Course = cors;
            Speed = spd;
            TimeStamp = dt;
        }

        public override string ToString()
        {
            // string.Format with no format provider uses the current culture, so decimal
            // separators and the timestamp layout follow the device settings.
            return string.Format("Accuracy: {0}, Altitude: {1}, Longitude: {2}, Latitude: {3}, Course: {4}, Speed: {5}, TimeStamp: {6}", Accuracy, Altitude, Longitude, Latitude, Course, Speed, TimeStamp);
        }
    }

    public class VCImageUpload
    {
        // Shown on a page, the source belongs to its Image: it is not kept with the queued photo,
        // which ImagePath and Image hold.
        [Newtonsoft.Json.JsonIgnore]
        public ImageSource Source { get; set; }
        public byte[] Image { get; set; }
        public string key { get; set; }
        public int VehicleCheckID { get; set; }
        public string ImageName { get; set; }
        public string ImagePath { get; set; }
    }

    public class VCImageDownload
    {
        /// <summary>
        /// Download carries each image as a string in VehicleImages, while upload carries bytes in
        /// VCImageUpload.Image.
        /// </summary>
        public List<VehicleImages> VehicleImages { get; set; }
    }

    public class VehicleImages
    {
        public string Image { get; set; }
        public string ImageName { get; set; }
    }

    public class VCImageUploadResponse
    {
        public string Image { get; set; }
        public string key { get; set; }
        public int VehicleCheckID { get; set; }
        public string ImageName { get; set; }
    }

    public class VCHistoryList
    {
        public List<VehicleCheckHistoryData> ListofLatestVehicleCheck { get; set; }
    }

    /// <summary>
    /// Shares Key, Result and ErrorMsg with VehicleCheckImageUploadResponse, VCCompleteListRequest
    /// and VRNParameter; of the two response classes, only this one also carries VehicleID.
    /// </summary>
    public class VehicleCheckRequestResponse
    {
        public string Key { get; set; }
        public int Result { get; set; }
        public string ErrorMsg { get; set; }
        public int VehicleCheckID { get; set; }
        public int VehicleID { get; set; }
        public string VRN { get; set; }
    }

    public class VehicleCheckImageUploadResponse
    {
        public string Key { get; set; }
        public int Result { get; set; }
        public string ErrorMsg { get; set; }
        public int VehicleCheckID { get; set; }
        public string VRN { get; set; }
    }

    public class VCLatestListRequest
    {
        public string Key { get; set; }
        public string VRN { get; set; }
    }

    public class VCCompleteListRequest
    {
        public string Key { get; set; }
        public int Result { get; set; }
        public string ErrorMsg { get; set; }
        public int VehicleCheckID { get; set; }
        public int VehicleID { get; set; }
    }

    public class VRNParameter
    {
        public int Type { get; set; }
        public string VRN { get; set; }
        public string VIN { get; set; }
        public string Key { get; set; }
        public string ErrorMsg { get; set; }
        public int Result { get; set; }
    }
}
