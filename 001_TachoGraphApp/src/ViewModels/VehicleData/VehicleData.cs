/*
 * Holds a titled group of vehicle data rows in an observable list, and adds a HashSet AddRange
 * extension that reports whether every item was new.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TachoGraphApp.ViewModels.VehicleData
{
    public class VehicleData
    {
        public string v_title { get; set; }
        public bool is_having_four { get; set; }
        public int can_four_result { get; set; }
        public ObservableCollection<VehicleDataItem> VehicleDataItemList { get; set; }

        public VehicleData()
        {
            VehicleDataItemList = new ObservableCollection<VehicleDataItem>();
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Add items that does not exists
        /// </summary>
        public static bool AddRange<T>(this HashSet<T> source, IEnumerable<T> items)
        {
            // Starts true, so an empty sequence reports success; any duplicate turns it false for
            // good, yet the loop keeps adding the remaining items.
            var itemsAdded = true;
            foreach (var item in items)
            {
                itemsAdded &= source.Add(item);
            }

            return itemsAdded;
        }
        
    }
}
