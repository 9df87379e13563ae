/*
 * Starts the skill at skill index 3 by adding a Buff_2003 from properties.value1 and running the
 * attack effects. ClientSpawnEffect then picks the target and acts on the actor ID and effect
 * index. Depending on the actor, it drops a Bullet_DropDown bolt, places effects at the target or
 * atkRange ahead and hurts at once, throws a parabola, or schedules a delayed hurt. ExcuteHurt
 * gets its values through the timer's parameters. Excute1007Hurt instead reads the go, target and
 * hurtData fields, so a newer spawn changes what a pending parabola callback uses.
 */
using SolreTor;
using UnityEngine;
using Net;
using Res;

namespace Room
{
    /// <summary>
    /// 无懈
    /// </summary>
    public class Skill_2003 : Skill_SimpleAtk
    {
        public Skill_2003()
            : base(3)
        {
            if (ResManager.Instance.hasInit)
            {
                properties = ResManager.Instance.GetSkillPropertiesFromTable("2003");
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            ChangeSkillIndexTo(3);
            actor.AddBuff(new Buff_2003(properties.value1));
            // Only the attack effects run here; there is no flash or animation call, unlike
            // Skill_2001 and Skill_2002.
            ExcuteAtkEffects();
        }

        /// <summary>
        /// The most recently spawned effect object. Excute1007Hurt reads it when the parabola
        /// finishes.
        /// </summary>
        private GameObject go;
        /// <summary>
        /// Stored because Excute1007Hurt takes no parameters and needs this damage data later.
        /// </summary>
        private HurtData hurtData;
        protected override void ClientSpawnEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            this.hurtData = hurtData;
            targetIds = targetNetIds;
            // This runs before the switch, for every actor ID and effect index. The first actor
            // found becomes the target, and an empty result keeps the previous target.
            Actor[] targets = Actor.FindNetActorsByIds(targetNetIds);
            if (targets.Length > 0)
            {
                this.target = targets[0] as MyActor;
            }
            switch (actor.actorId)
            {
                case "1001":
                    {
                        //落雷
                        Vector3 bulletTargetPos;
                        if (effectIndex == 1)
                        {
                            ActorCombat.Effect effect = GetEffectByIndex(effectIndex);
                            // The bolt starts 10 units above the target's feet. With no target, it
                            // starts 10 units above the point atkRange in front of the actor; for
                            // example, (0, 0, 4) becomes (0, 10, 4).
                            bulletTargetPos = target ? target.trans.position + new Vector3(0, 10, 0) : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange + new Vector3(0, 10, 0);
                            go = Instantiate(effect.particle, bulletTargetPos, Quaternion.identity) as GameObject;
                            Destroy(go, 5);
                            // Bullet_DropDown makes the object fall to the target's height, with
                            // effects[3] as its hit effect and effects[2] as its end effect. The 5
                            // s Destroy above removes it even if it is still falling.
                            Bullet bullet = go.AddComponent<Bullet_DropDown>();
                            bullet.SetInfo(actor, shootDirection, target, config.effects[3], config.effects[2], effect.flySpeed, MyActorProperties.atkRange, hurtData);
                        }
                    }
                    break;

                case "1003":
                    {
                        if (effectIndex == 1)
                        {
                            ActorCombat.Effect effect = GetEffectByIndex(effectIndex);
                            Vector3 bulletTargetPos = target ? target.trans.position : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange;
                            go = Instantiate(effect.particle, bulletTargetPos, Quaternion.identity) as GameObject;
                            Destroy(go, 5f);
                            Vector3 targetPos = target ? target.trans.position : Vector3.zero;
                            // Effect 2 and the damage come 1 s later through ExcuteHurt. The
                            // target and position are passed now, so later changes to the target
                            // field do not change this hit. The impact uses the target's
                            // trans.position.
                            BTimer.Instance.InvokeWithParams(1f, ExcuteHurt, GetEffectByIndex(2), hurtData, target, targetPos);
                        }
                    }
                    break;
                
                // Actor "1005" spawns nothing for this skill.
                case "1005":
                    break;
                case "1006":
                    {
                        if (effectIndex == 1)
                        {
                            ActorCombat.Effect effect = GetEffectByIndex(effectIndex);
                            Vector3 bulletTargetPos = target ? target.trans.position : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange;
                            go = Instantiate(effect.particle, bulletTargetPos, Quaternion.identity) as GameObject;
                            Destroy(go, 5f);
                            // The second effect, effects[2], goes at HurtPos rather than at the
                            // feet, and damage is applied at once. Actor "1016" below does the
                            // same.
                            effect = config.effects[2];
                            bulletTargetPos = target ? target.HurtPos : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange;
                            GameObject go2 = Instantiate(effect.particle, bulletTargetPos, Quaternion.identity) as GameObject;
                            Destroy(go2, 4f);
                            if(target)
                            {
                                target.HurtOnClient(actor, hurtData);
                            }
                        }
                    }
                    break;
                case "1007":
                    {
                        if (effectIndex == 1)
                        {
                            ActorCombat.Effect effect = GetEffectByIndex(effectIndex);
                            // This effect starts at its own createPoint instead of at the target,
                            // then flies to the target point.
                            go = Instantiate(effect.particle, effect.createPoint.position, Quaternion.identity) as GameObject;
                            Vector3 bulletTargetPos = target ? target.trans.position : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange;
                            Destroy(go, 5f);
                            // Excute1007Hurt is passed as the callback for the parabola toward the
                            // target point. The 5 s Destroy still removes the object if the flight
                            // outlasts it.
                            BTween.Parabola(go.transform, bulletTargetPos, 7, 1, true, 0f, Excute1007Hurt);
                        }
                    }
                    break;
                case "1008":
                    {
                        // Actor "1008" reacts to effect index 0, not 1. It only places a visual
                        // that lasts the effect's lifeTime, and deals no damage here.
                        if (effectIndex == 0)
                        {
                            ActorCombat.Effect effect = GetEffectByIndex(effectIndex);
                            Vector3 bulletTargetPos = target ? target.trans.position : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange;
                            go = Instantiate(effect.particle, bulletTargetPos, Quaternion.identity) as GameObject;
                            Destroy(go, effect.lifeTime);
                        }
                    }
                    break;
                case "1010":
                    {
                        if (effectIndex == 1)
                        {
                            //落雷
                            ActorCombat.Effect effect = GetEffectByIndex(effectIndex);
                            Vector3 bulletTargetPos = target ? target.trans.position : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange;
                            go = Instantiate(effect.particle, bulletTargetPos, Quaternion.identity) as GameObject;
                            Destroy(go, 5f);
                            // Unlike "1003", the impact appears at HurtPos. The Vector3.zero used
                            // with no target is never used, because ExcuteHurt skips everything
                            // without a target.
                            Vector3 targetPos = target ? target.HurtPos : Vector3.zero;
                            BTimer.Instance.InvokeWithParams(1f, ExcuteHurt, GetEffectByIndex(2), hurtData, target, targetPos);
                        }
                    }
                    break;
                
                case "1014":
                    {
                        if (effectIndex == 1)
                        {
                            // Actor "1014" spawns no projectile of its own, only the delayed hurt
                            // with effect 2, 1.5 s later.
                            Vector3 targetPos = target ? target.trans.position : Vector3.zero;
                            BTimer.Instance.InvokeWithParams(1.5f, ExcuteHurt, GetEffectByIndex(2), hurtData, target, targetPos);
                        }
                    }
                    break;
                
                case "1016":
                    {
                        if (effectIndex == 1)
                        {
                            ActorCombat.Effect effect = GetEffectByIndex(effectIndex);
                            Vector3 bulletTargetPos = target ? target.trans.position : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange;
                            go = Instantiate(effect.particle, bulletTargetPos, Quaternion.identity) as GameObject;
                            Destroy(go, 5f);
                            effect = config.effects[2];
                            bulletTargetPos = target ? target.HurtPos : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange;
                            GameObject go2 = Instantiate(effect.particle, bulletTargetPos, Quaternion.identity) as GameObject;
                            Destroy(go2, 4f);
                            if (target)
                            {
                                target.HurtOnClient(actor, hurtData);
                            }
                        }
                    }
                    break;
                case "1018":
                    {
                        //落雷
                        Vector3 bulletTargetPos;
                        if (effectIndex == 1)
                        {
                            ActorCombat.Effect effect = GetEffectByIndex(effectIndex);
                            // The same falling bolt as actor "1001": it starts 10 units above the
                            // target and is driven down by Bullet_DropDown.
                            bulletTargetPos = target ? target.trans.position + new Vector3(0, 10, 0) : actor.trans.position + actor.trans.forward * MyActorProperties.atkRange + new Vector3(0, 10, 0);
                            go = Instantiate(effect.particle, bulletTargetPos, Quaternion.identity) as GameObject;
                            Destroy(go, 5);
                            Bullet bullet = go.AddComponent<Bullet_DropDown>();
                            bullet.SetInfo(actor, shootDirection, target, config.effects[3], config.effects[2], effect.flySpeed, MyActorProperties.atkRange, hurtData);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Timer callback. The parameters must arrive in the order effect, hurtData, target,
        /// position, as passed to InvokeWithParams, or the casts fail.
        /// </summary>
        void ExcuteHurt(params object[] paramers)
        {
            ActorCombat.Effect effect = (ActorCombat.Effect)paramers[0];
            HurtData hurtData = (HurtData)paramers[1];
            Actor target = (Actor)paramers[2];
            Vector3 targetPos = (Vector3)paramers[3];
            // A missing or already destroyed target skips both the damage and the impact effect.
            if (target)
            {
                target.HurtOnClient(actor, hurtData);
                if (effect.particle)
                {
                    GameObject go2 = Instantiate(effect.particle, targetPos, Quaternion.identity) as GameObject;
                    Destroy(go2, 2.0f);
                }
            }
        }

        private void Excute1007Hurt()
        {
            // Reads the go field, which holds the latest spawned object. If its 5 s timer has
            // already destroyed it, the callback does nothing and deals no damage.
            if (go)
            {
                ParticleSystem particle = go.GetComponentInChildren<ParticleSystem>();
                if(particle)
                {
                    // Stopping emission lets the particles already out fade during the 2 s before
                    // the object is destroyed.
                    particle.Stop();
                }
                
                Destroy(go, 2);

                if(target)
                {
                    target.HurtOnClient(actor, hurtData);
                }
                
                ActorCombat.Effect effect = config.effects[2];
                // The impact effect effects[2] spawns where the projectile ended, even when there
                // is no target to hurt.
                GameObject go2 = Instantiate(effect.particle, go.transform.position, Quaternion.identity) as GameObject;
                Destroy(go2, 4f);
            }
        }
    }
}
