// Stand-in for UNet's SyncList<T> and SyncListStruct<T>. There is no weaver and no wire sync: the list is
// local to its object; Insert and Clear call Callback on this list. SerializeItem/DeserializeItem are public
// (GeneratedNetworkCode calls them) and SyncListStruct's write and read nothing.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public abstract class SyncList<T>
    {
        public delegate void SyncListChanged(Operation op, int itemIndex);

        public enum Operation
        {
            OP_ADD,
            OP_CLEAR,
            OP_INSERT,
            OP_REMOVE,
            OP_REMOVEAT,
            OP_SET,
            OP_DIRTY
        }

        readonly List<T> items = new List<T>();

        public SyncListChanged Callback { get; set; }

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int i]
        {
            get { return items[i]; }
        }

        public void Insert(int index, T item)
        {
            items.Insert(index, item);
            Changed(Operation.OP_INSERT, index);
        }

        public void Clear()
        {
            items.Clear();
            Changed(Operation.OP_CLEAR, 0);
        }

        // Appends without a callback.
        public void AddInternal(T item)
        {
            items.Add(item);
        }

        public abstract void SerializeItem(NetworkWriter writer, T item);

        public abstract T DeserializeItem(NetworkReader reader);

        void Changed(Operation op, int itemIndex)
        {
            if (Callback != null)
            {
                Callback(op, itemIndex);
            }
        }
    }

    public class SyncListStruct<T> : SyncList<T> where T : struct
    {
        public T GetItem(int i)
        {
            return this[i];
        }

        public override void SerializeItem(NetworkWriter writer, T item)
        {
        }

        public override T DeserializeItem(NetworkReader reader)
        {
            return new T();
        }
    }
}
