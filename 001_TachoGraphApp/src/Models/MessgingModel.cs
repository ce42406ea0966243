using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// A grouped list source. The key becomes the group header text.
    /// </summary>
    public class MessgingModel<K, T>: ObservableCollection<T>
    {
        public K HeaderText { get; set; }
        public MessgingModel(K key, IEnumerable<T> items)
        {
            HeaderText = key;
            // The items are added to the inner list directly, so no change event is raised for
            // each one while the group is built.
            foreach (T item in items)
                this.Items.Add(item);
        }
    }

    /// <summary>
    /// The request sent to ask for a firmware upgrade.
    /// </summary>
    public class FirmwareUpgradeRequest
    {

        /// <summary>
        /// Gets or sets the mac code.
        /// </summary>
        /// <value>The mac code.</value>
        public string MAC_Code { get; set; }

        /// <summary>
        /// Gets or sets the flag.
        /// </summary>
        /// <value>The flag.</value>
        public string Flag { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get; set; }
    }

    /// <summary>
    /// The reply to a firmware upgrade request. Flag and Status are numeric codes.
    /// </summary>
    public class FirmwareUpgradeResponse
    {
        /// <summary>
        /// Gets or sets the flag.
        /// </summary>
        /// <value>The flag.</value>
        public int Flag { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>The path.</value>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public int Status { get; set; }
    }
}
