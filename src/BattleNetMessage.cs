/*
 * Network message types for the battle. Each one writes its fields to a NetworkWriter and reads
 * them back in the same order. Deserialize must read exactly what Serialize wrote, field by field,
 * or every later value in the message is misread.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BattleNetMessage
{
    public class ReadyFightMsg : MessageBase
    {
        /// <summary>
        /// _ishost tells the server which of its two ready flags this message sets.
        /// </summary>
        public bool _ready = false;
        public bool _ishost = false;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(_ready);
            writer.Write(_ishost);
        }

        public override void Deserialize(NetworkReader reader)
        {
            _ready = reader.ReadBoolean();
            _ishost = reader.ReadBoolean();
        }
    }

    public class SenteMsg : MessageBase
    {
        public bool _isSente = false;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(_isSente);
        }

        public override void Deserialize(NetworkReader reader)
        {
            _isSente = reader.ReadBoolean();
        }
    }

    public class RoudMsg : MessageBase
    {
        public int Round;

        public override void Serialize(NetworkWriter writer)
        {
            // Integers are sent as packed uints. A negative value is cast to a large uint, and the
            // reverse cast on read restores it: -1 becomes 4294967295 and comes back as -1, at the
            // cost of the largest packed size.
            writer.WritePackedUInt32((uint)Round);
        }

        public override void Deserialize(NetworkReader reader)
        {
            Round = (int)reader.ReadPackedUInt32();
        }
    }

    public class CurBountMsg : MessageBase
    {
        public int bount;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)bount);
        }

        public override void Deserialize(NetworkReader reader)
        {
            bount = (int)reader.ReadPackedUInt32();
        }
    }

    public class CardCountMsg : MessageBase
    {
        public int count;

        public override void Serialize(NetworkWriter writer)
        {
            writer.WritePackedUInt32((uint)count);
        }


        public override void Deserialize(NetworkReader reader)
        {
            count = (int)reader.ReadPackedUInt32();
        }
    }

    public class RoundEndMsg : MessageBase
    {
        public int Round;
        public int bount;


        public override void Serialize(NetworkWriter writer)
        {
            // Round is written before bout, and Deserialize reads them in that same order.
            writer.WritePackedUInt32((uint)Round);
            writer.WritePackedUInt32((uint)bount);
        }

        public override void Deserialize(NetworkReader reader)
        {
            Round = (int)reader.ReadPackedUInt32();
            bount = (int)reader.ReadPackedUInt32();
        }
    }

    public class GameOverMsg : MessageBase
    {
        /// <summary>
        /// The winner is stated from the host's side; each client turns it into its own win or
        /// loss.
        /// </summary>
        public bool _isHostWin = false;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(_isHostWin);
        }

        public override void Deserialize(NetworkReader reader)
        {
            _isHostWin = reader.ReadBoolean();
        }
    }
}
