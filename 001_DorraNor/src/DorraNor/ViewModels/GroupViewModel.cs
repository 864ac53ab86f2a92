/*
 * Keeps a keyed group of items in an observable collection, so bound lists see both item changes
 * and key changes. The constructor sets the key first and then adds all the items in one range
 * call.
 */
using MvvmHelpers;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DorraNor.ViewModels
{
    public class GroupViewModel<K, T> : ObservableRangeCollection<T>
    {
        #region Key

        K key;

        public K Key
        {
            get
            {
                return key;
            }
            set
            {
                // object.Equals copes with null on either side, so assigning an equal key, or null
                // over null, raises no notice.
                if (object.Equals(this.key, value))
                {
                    return;
                }

                this.key = value;

                OnPropertyChanged(new PropertyChangedEventArgs("Key"));
            }
        }
        #endregion

        public GroupViewModel(K key, IEnumerable<T> items)
        {
            this.Key = key;
            // A single range call with the Add action gives observers one batched notice rather
            // than one per item.
            this.AddRange(items, NotifyCollectionChangedAction.Add);
        }


    }
}
