using System;
using System.Collections.Generic;
using TachoGraphApp.Models;

namespace TachoGraphApp.AppEventsModel
{
    /// <summary>
    /// Manual entry progress event arguments.
    /// </summary>
    public class ManualEntryProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ManualEntryProgressEventArgs"/> class.
        /// </summary>
        public ManualEntryProgressEventArgs(List<ManualEntryGraphDataSourceModel> list)
        {
            // The list is stored as given, not copied, so later changes to it by the sender show
            // up in handlers that kept these arguments.
            GraphDataSource = list;
        }

        /// <summary>
        /// Gets/Sets graph data source.
        /// </summary>
        public List<ManualEntryGraphDataSourceModel> GraphDataSource { get; set; }
    }
}
