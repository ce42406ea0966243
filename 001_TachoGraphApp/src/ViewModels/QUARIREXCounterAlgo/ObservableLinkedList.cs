using System.Collections.Generic;
using System.Collections.Specialized;

namespace TachoGraphApp.ViewModels.QUARIREXCounterAlgo
{
    /// <summary>
    /// The predicted activities of a radial arc, in time order; views that show the prediction
    /// are told when an activity is added in front.
    /// </summary>
    public class ObservableLinkedList<T> : LinkedList<T>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public new LinkedListNode<T> AddFirst(T value)
        {
            var node = base.AddFirst(value);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, 0));
            return node;
        }
    }
}
