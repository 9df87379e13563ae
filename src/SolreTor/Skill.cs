using UnityEngine;

namespace SolreTor
{
    public abstract class Skill : ObjectUser
    {
        public enum Type
        {
            Skill,
        }

        public struct Properties
        {
            public string skillName;
            public int value1;
            public int value2;
        }

        protected Properties properties;
        protected Actor actor;
        protected ActorCombat.SkillConfig config;
        protected int currSkillIndex;
        // Share of the clip (normalizedTime) after which a skill step counts as played.
        protected float animFinishTime = 0.95f;

        // The config the skill starts with.
        readonly int skillIndex;
        bool finishWithAnim;

        public Skill(Type type, int skillIndex)
        {
            this.skillIndex = skillIndex;
        }

        protected abstract void OnStart();
        protected abstract void OnUpdate();
        protected abstract void OnFinish();
        protected abstract void OnInterrupt();
        protected abstract void OnClientPlayBodyEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData);
        protected abstract void ClientSpawnEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData);

        internal virtual void SetParamsOnClient(params int[] parames)
        {
        }

        internal void Start(Actor actor)
        {
            this.actor = actor;
            finishWithAnim = false;
            ChangeSkillIndexTo(skillIndex);
            OnStart();
        }

        internal void Update()
        {
            OnUpdate();
            if (finishWithAnim)
            {
                AnimatorStateInfo info = actor.animator.GetCurrentAnimatorStateInfo(0);
                if (info.IsName(config.animName) && info.normalizedTime > animFinishTime)
                {
                    Finish();
                }
            }
        }

        internal void Interrupt()
        {
            finishWithAnim = false;
            OnInterrupt();
        }

        /// <summary>
        /// Plays the config's clip from its start; with true the skill finishes once the clip has played.
        /// </summary>
        protected void PlaySkillAnim(bool finishWithAnim)
        {
            this.finishWithAnim = finishWithAnim;
            actor.animator.Play(config.animName, 0, 0f);
        }

        protected void ChangeSkillIndexTo(int skillIndex)
        {
            currSkillIndex = skillIndex;
            config = actor.actorCombat.skillConfigs[skillIndex];
            config.actor = actor;
        }

        /// <summary>
        /// The skill stops being current before OnFinish runs; OneSkill buffs end with it.
        /// </summary>
        protected void Finish()
        {
            finishWithAnim = false;
            if (actor.actorCombat.currSkill == this)
            {
                actor.actorCombat.currSkill = null;
            }
            foreach (Buff buff in actor.buffs.ToArray())
            {
                if (buff.wayOfLife == Buff.WayOfLife.OneSkill)
                {
                    actor.RemoveBuff(buff);
                }
            }
            OnFinish();
        }

        protected ActorCombat.Effect GetEffectByIndex(int effectIndex)
        {
            return config.effects[effectIndex];
        }

        /// <summary>
        /// Every client, the caster included, gets PlayOrSpawnEffectOnClient.
        /// </summary>
        protected void BroadcastPlayOrSpawnEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            if (actor.Connected)
            {
                actor.actorNetwork.PlayOrSpawnEffect(effectIndex, shootDirection, targetNetIds, hurtData);
            }
            else
            {
                PlayOrSpawnEffectOnClient(effectIndex, shootDirection, targetNetIds, hurtData);
            }
        }

        /// <summary>
        /// Every client, the caster included, gets SetParamsOnClient.
        /// </summary>
        protected void BroadcastParams(params int[] parames)
        {
            if (actor.Connected)
            {
                actor.actorNetwork.BroadcastSkillParams(parames);
            }
            else
            {
                SetParamsOnClient(parames);
            }
        }

        /// <summary>
        /// A particle mounted on the actor is a body effect; a free prefab, or no particle, is spawned.
        /// The base plays no particle itself.
        /// </summary>
        internal void PlayOrSpawnEffectOnClient(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            GameObject particle = GetEffectByIndex(effectIndex).particle;
            if (particle && particle.transform.parent)
            {
                OnClientPlayBodyEffect(effectIndex, shootDirection, targetNetIds, hurtData);
            }
            else
            {
                ClientSpawnEffect(effectIndex, shootDirection, targetNetIds, hurtData);
            }
        }
    }
}
