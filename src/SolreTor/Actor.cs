using UnityEngine;
using System.Collections.Generic;

namespace SolreTor
{
    [RequireComponent(typeof(ActorCombat))]
    [RequireComponent(typeof(ActorState))]
    public class Actor : MonoBehaviour
    {
        /// <summary>
        /// The fighter this device plays; set in Start.
        /// </summary>
        public static Actor MyCtrlActor { get; private set; }

        public Transform hurtPoint;

        internal string actorId;
        internal Transform trans;
        internal Animator animator;
        internal ActorProperties actorProperties;
        internal ActorCombat actorCombat;
        internal ActorState actorState;
        internal ActorNetwork actorNetwork;
        internal List<Buff> buffs = new List<Buff>();

        public bool HasAuthority { get { return Connected ? actorNetwork.hasAuthority : true; } }
        public bool HasDie { get { return actorProperties.HasDie; } }
        public int Team { get { return actorProperties.Team; } }
        public Transform HurtPoint { get { return hurtPoint; } }
        public Vector3 HurtPos { get { return HurtPoint ? HurtPoint.position : trans.position; } }

        /// <summary>
        /// Online route as MyActor decides it: a network part and a connected client.
        /// </summary>
        internal bool Connected { get { return actorNetwork && BUNetManager.Instance.IsConnected; } }

        protected virtual void Awake()
        {
            trans = transform;
            animator = GetComponentInChildren<Animator>();
            actorProperties = GetComponent<ActorProperties>();
            actorCombat = GetComponent<ActorCombat>();
            actorState = GetComponent<ActorState>();
            actorNetwork = GetComponent<ActorNetwork>();
        }

        protected virtual void Start()
        {
            // Online the local player is the fighter played here; offline every actor has authority, the last one started wins.
            if (!Connected || actorNetwork.isLocalPlayer)
            {
                MyCtrlActor = this;
            }
        }

        /// <summary>
        /// Forever buffs end with the actor (Buff_2018 listens to round ends until it ends); the others are not finished
        /// here (their OnFinish heals and sends UI events while the scene is torn down).
        /// </summary>
        protected virtual void OnDestroy()
        {
            foreach (Buff buff in buffs.ToArray())
            {
                if (buff.wayOfLife == Buff.WayOfLife.Forever)
                {
                    RemoveBuff(buff);
                }
            }
        }

        void Update()
        {
            // Round-end buffs are only marked while MyActor.OnRoundEnd walks the list by index; they end here.
            for (int i = buffs.Count - 1; i >= 0; i--)
            {
                if (buffs[i].expired)
                {
                    RemoveBuff(buffs[i]);
                }
            }
            for (int i = 0; i < buffs.Count; i++)
            {
                buffs[i].Update();
            }
        }

        internal void AddBuff(Buff buff)
        {
            // Listed before OnStart so the properties event it sends already counts the buff.
            buffs.Add(buff);
            buff.Start(this);
        }

        internal void RemoveBuff(Buff buff)
        {
            if (buffs.Remove(buff))
            {
                buff.Finish();
            }
        }

        /// <summary>
        /// True if a buff of that type, or of a type derived from it, is on the actor.
        /// </summary>
        internal bool HasBuff(System.Type type)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                if (type.IsInstanceOfType(buffs[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on every client. Def, buffs included, is taken off the blow, so Buff_2008's +1000000 makes the actor invincible.
        /// </summary>
        internal void HurtOnClient(Actor attacker, HurtData hurtData)
        {
            int damage = System.Math.Max(0, hurtData.damage - actorProperties.Def);
            actorProperties.OnHPUpdateOnClient(System.Math.Max(0, actorProperties.HP - damage), attacker);
        }

        internal void PlayAnim(string animName, float fadeTime)
        {
            animator.CrossFade(animName, fadeTime);
        }

        internal static Actor[] FindAllActorsInScene()
        {
            return ActorNetwork.FindAllNetActorsInScene();
        }

        internal static Actor FindNetActorById(uint actorNetId)
        {
            return ActorNetwork.FindNetActorById(actorNetId);
        }

        internal static Actor[] FindNetActorsByIds(uint[] actorNetIds)
        {
            return ActorNetwork.FindNetActorsByIds(actorNetIds);
        }
    }
}
