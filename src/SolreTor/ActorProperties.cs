using UnityEngine;

namespace SolreTor
{
    public class ActorProperties : MonoBehaviour
    {
        /// <summary>
        /// Synced by ActorNetwork's SyncListStruct: the public fields and their order are the wire format
        /// (Unity/GeneratedNetworkCode.cs), so none may be added.
        /// </summary>
        public struct Properties
        {
            public string finger;
            public int hpMax;
            public int mpMax;
            public int atk;
            public int def;
            public int rec;
            public float moveSpeed;
            public int team;
            public bool hasDie;
        }

        protected Properties properties;
        protected Actor actor;

        public int HP { get; protected set; }
        // Base value plus the matching values of the actor's buffs.
        public int Atk { get { return properties.atk + BuffValue(Buff.ValueType.Atk); } }
        public int Def { get { return properties.def + BuffValue(Buff.ValueType.Def); } }
        public int Rec { get { return properties.rec + BuffValue(Buff.ValueType.Rec); } }
        public int Team { get { return properties.team; } }
        public string Finger { get { return properties.finger; } }
        internal bool HasDie { get { return properties.hasDie; } }

        void Awake()
        {
            actor = GetComponent<Actor>();
        }

        int BuffValue(Buff.ValueType type)
        {
            int sum = 0;
            foreach (Buff buff in actor.buffs)
            {
                if (buff.values == null)
                {
                    continue;
                }
                foreach (Buff.Value value in buff.values)
                {
                    if (value.type == type)
                    {
                        sum += value.value;
                    }
                }
            }
            return sum;
        }

        /// <summary>
        /// Online through ActorNetwork's synced list (every client then runs SetProperties and OnPropertiesInitOnClient);
        /// offline both run here.
        /// </summary>
        internal void InitProperties(Properties newProperties)
        {
            if (actor.Connected)
            {
                actor.actorNetwork.InitProperties(newProperties);
            }
            else
            {
                SetProperties(newProperties);
                OnPropertiesInitOnClient();
            }
        }

        internal void SetProperties(Properties newProperties)
        {
            properties = newProperties;
        }

        internal virtual void OnPropertiesInitOnClient()
        {
        }

        /// <summary>
        /// Sets HP as given (no cap: HP taken or swapped from the enemy may pass hpMax); at 0 the actor has died.
        /// </summary>
        internal virtual void OnHPUpdateOnClient(int hp, Actor attacker)
        {
            HP = hp;
            properties.hasDie = HP <= 0;
        }

        internal void OnHPUpdateOnClient(int hp)
        {
            OnHPUpdateOnClient(hp, null);
        }

        internal void DropHPOnClient(int value)
        {
            OnHPUpdateOnClient(System.Math.Max(0, HP - value));
        }

        /// <summary>
        /// Heals up to hpMax; HP already above it is kept.
        /// </summary>
        internal void AddHP(int value)
        {
            OnHPUpdateOnClient(System.Math.Max(HP, System.Math.Min(HP + value, properties.hpMax)));
        }
    }
}
