// Stand-in for UNet's SyncList<T> and SyncListStruct<T>. Insert and Clear call Callback on this list. When its object
// is spawned the list is bound to it (SyncLists below, the weaver's part) and a change made on the server goes to every
// remote client; there the list is replaced and Callback runs (not before the object's Start: until then it is the
// spawn state, as UNet's). SyncListStruct writes an item's public fields in order, as the weaver's code does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Networking
{
    internal interface ISyncList
    {
        NetworkBehaviour Owner { get; set; }
        int Count { get; }
        void Write(NetworkWriter writer);
        void Read(NetworkReader reader, bool notify);
    }

    public abstract class SyncList<T> : ISyncList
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
            // Only a getter here, unlike UNet's SyncList, whose indexer setter replaces the item
            // and sends OP_SET.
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

        NetworkBehaviour ISyncList.Owner { get; set; }

        void ISyncList.Write(NetworkWriter writer)
        {
            writer.Write((ushort)items.Count);
            foreach (T item in items)
            {
                SerializeItem(writer, item);
            }
        }

        void ISyncList.Read(NetworkReader reader, bool notify)
        {
            items.Clear();
            for (int i = reader.ReadUInt16(); i > 0; i--)
            {
                items.Add(DeserializeItem(reader));
            }
            if (notify && Callback != null)
            {
                // A receiving client only ever gets OP_INSERT at index 0, or OP_CLEAR when the
                // list arrives empty, after the whole list is replaced. UNet's client callback
                // instead gets each operation with its own index.
                Callback(items.Count > 0 ? Operation.OP_INSERT : Operation.OP_CLEAR, 0);
            }
        }

        void Changed(Operation op, int itemIndex)
        {
            if (Callback != null)
            {
                Callback(op, itemIndex);
            }
            // Each change sends the whole list, unlike UNet, which sends only the one operation
            // and its item.
            SyncLists.Send(this);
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
            foreach (FieldInfo f in typeof(T).GetFields())
            {
                object v = f.GetValue(item);
                if (v is string) writer.Write((string)v);
                else if (v is int) writer.WritePackedUInt32((uint)(int)v);
                else if (v is float) writer.Write((float)v);
                else writer.Write((bool)v);
            }
        }

        public override T DeserializeItem(NetworkReader reader)
        {
            object item = new T();
            foreach (FieldInfo f in typeof(T).GetFields())
            {
                Type t = f.FieldType;
                f.SetValue(item, t == typeof(string) ? reader.ReadString() : t == typeof(int) ? (int)reader.ReadPackedUInt32()
                    : t == typeof(float) ? reader.ReadSingle() : (object)reader.ReadBoolean());
            }
            return (T)item;
        }
    }

    // The sync lists of a spawned object's behaviours, found by their fields (the weaver's part), and their messages:
    // [netId][list index][the list].
    internal static class SyncLists
    {
        internal static List<ISyncList> Of(NetworkIdentity identity)
        {
            List<ISyncList> lists = new List<ISyncList>();
            foreach (NetworkBehaviour b in identity.GetComponents<NetworkBehaviour>())
            {
                for (Type t = b.GetType(); t != typeof(NetworkBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        ISyncList list = f.GetValue(b) as ISyncList;
                        if (list != null)
                        {
                            list.Owner = b;
                            lists.Add(list);
                        }
                    }
                }
            }
            return lists;
        }

        internal static byte[] Message(NetworkIdentity identity, int index, ISyncList list)
        {
            NetworkWriter writer = new NetworkWriter();
            writer.WritePackedUInt32(identity.netId.Value);
            writer.WritePackedUInt32((uint)index);
            list.Write(writer);
            return writer.ToArray();
        }

        internal static void Send(ISyncList list)
        {
            if (!list.Owner)
            {
                return;
            }
            NetworkIdentity identity = list.Owner.GetComponent<NetworkIdentity>();
            if (NetworkServer.active)
            {
                NetworkServer.SendToRemotes(MsgType.SyncList, Message(identity, Of(identity).IndexOf(list), list));
            }
        }

        // Replaces the named list of one of these objects, if it is here.
        internal static void Apply(Dictionary<NetworkInstanceId, NetworkIdentity> objects, byte[] payload)
        {
            NetworkReader reader = new NetworkReader(payload);
            NetworkIdentity identity;
            if (!objects.TryGetValue(new NetworkInstanceId(reader.ReadPackedUInt32()), out identity) || !identity)
            {
                return;
            }
            List<ISyncList> lists = Of(identity);
            ISyncList list = lists[(int)reader.ReadPackedUInt32()];
            list.Read(reader, list.Owner.started);
        }
    }
}
