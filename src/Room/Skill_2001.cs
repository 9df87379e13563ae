/*
 * Runs the attack skill at skill index 1. On the side with authority, OnStart works out a value
 * with Skill_Utils.GetValueByFGResult from the shooter's and target's Finger and
 * properties.value1/value2, then broadcasts it. SetParamsOnClient reads that value, adds a
 * Buff_2001 with it, and plays actor-specific visuals: a flash, or the animation plus attack
 * effects. For actor "1006", ClientSpawnEffect places effect 1 at the target and applies damage at
 * once, instead of using the base spawning.
 */
using SolreTor;
using UnityEngine;
using Net;
using Res;

namespace Room
{
    /// <summary>
    /// 普通攻击
    /// </summary>
    public class Skill_2001 : Skill_SimpleAtk
    {
        public Skill_2001()
            : base(1)
        {
            // The table lookup is skipped while ResManager has not been initialised.
            if (ResManager.Instance.hasInit)
            {
                properties = ResManager.Instance.GetSkillPropertiesFromTable("2001");
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            ChangeSkillIndexTo(1);
            if (actor.HasAuthority)
            {
                // With no target, the broadcast value stays 0.
                int value = 0;
                if (target)
                {
                    value = Skill_Utils.GetValueByFGResult(actor.actorProperties.Finger, target.actorProperties.Finger, properties.value1, properties.value2);
                }
                // A one-element array, matching SetParamsOnClient, which reads parames[0].
                BroadcastParams(new int[]{value});
            }
        }

        internal override void SetParamsOnClient(params int[] parames)
        {
            int value = parames[0];
            actor.AddBuff(new Buff_2001(value));
            switch(actor.actorId)
            {
                case "1005":
                    // Actor "1005" also plays the particle of effects[0] where it is and stops it
                    // after that effect's lifeTime through StopEffect.
                    ParticleSystem particle = config.effects[0].particle.GetComponent<ParticleSystem>();
                    if (particle)
                    {
                        particle.Play();
                        BTimer.Instance.InvokeWithParams(config.effects[0].lifeTime, StopEffect, particle);
                    }
                    break;
            }

            switch(actor.actorId)
            {
                // Actor "1014" always plays the animation and attack effects directly and never
                // flashes.
                case "1014":
                    PlaySkillAnim(true);
                    ExcuteAtkEffects();
                    break;

                default:
                    if (HaveFlashAnim())
                    {
                        StartFlash();
                    }
                    else
                    {
                        PlaySkillAnim(true);
                        ExcuteAtkEffects();
                    }
                    break;
            }
        }

        /// <summary>
        /// Timer callback; paramers[0] is the ParticleSystem handed to InvokeWithParams.
        /// </summary>
        private void StopEffect(params object[] paramers)
        {
            (paramers[0] as ParticleSystem).Stop();
        }
        protected override void ClientSpawnEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            switch (actor.actorId)
            {
                case "1006":
                    if (effectIndex == 1)
                    {
                        // Uses the first actor found for the IDs as the target. If none is found,
                        // the earlier target field is kept.
                        targetIds = targetNetIds;
                        Actor[] targets = Actor.FindNetActorsByIds(targetNetIds);
                        if (targets.Length > 0)
                        {
                            this.target = targets[0] as MyActor;
                        }
                        ActorCombat.Effect effect = GetEffectByIndex(effectIndex);
                        // With no target, the effect lands atkRange in front of the actor; for
                        // example, 3 units ahead when atkRange is 3.
                        Vector3 bulletTargetPos = target ? target.trans.position : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange;
                        GameObject go = Instantiate(effect.particle, bulletTargetPos, Quaternion.identity) as GameObject;
                        Destroy(go, 3f);
                        ActorCombat.Effect hitEffectTwo = GetEffectByIndex(2);
                        if (target)
                        {
                            if (hitEffectTwo.particle)
                            {
                                GameObject hitEffectTwoGo = Instantiate(hitEffectTwo.particle, target.HurtPos, Quaternion.identity);
                                Destroy(hitEffectTwoGo, 2f);
                            }
                            // Damage is applied the moment the effect spawns, with no projectile
                            // flight. For actor "1006", effect indexes other than 1 spawn nothing.
                            target.HurtOnClient(actor, hurtData);
                        }
                    }
                    break;
                default:
                    base.ClientSpawnEffect(effectIndex, shootDirection, targetNetIds, hurtData);
                    break;
            }
        }
    }
}
