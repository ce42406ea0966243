// This class is a model class for Merge On Delete View Model, it contains the previous entry , current entry and next entry
using TachoGraphApp.OfflineDatabase;

namespace TachoGraphApp.Models
{
    /// <summary>
    /// The entries on each side of the one being deleted, used to decide how neighbouring entries
    /// join.
    /// </summary>
    public class MergeOnDeleteModel
    {
        public ManualEntry PrevEntry { get; set; }

        public ManualEntry CurrentEntry { get; set; }

        public ManualEntry NextEntry { get; set; }
    }
}
