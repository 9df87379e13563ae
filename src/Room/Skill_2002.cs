/*
 * Starts the skill at skill index 2. It adds a Buff_2002 built from properties.value1, then plays
 * visuals. Actor "1005" also plays effect 0 and stops it later. Actor "1014" plays the animation
 * and attack effects directly. Other actors flash when they have a flash animation, and otherwise
 * play the animation and attack effects. Unlike Skill_2001, nothing is broadcast: the buff is
 * added wherever OnStart runs.
 */
using SolreTor;
using Net;
using UnityEngine;
using Res;

namespace Room
{
    /// <summary>
    /// 破法
    /// </summary>
    public class Skill_2002 : Skill_SimpleAtk
    {
        public Skill_2002()
            : base(2)
        {
            if (ResManager.Instance.hasInit)
            {
                properties = ResManager.Instance.GetSkillPropertiesFromTable("2002");
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            ChangeSkillIndexTo(2);
            actor.AddBuff(new Buff_2002(properties.value1));
            switch (actor.actorId)
            {
                case "1005":
                    ParticleSystem particle = config.effects[0].particle.GetComponent<ParticleSystem>();
                    if (particle)
                    {
                        particle.Play();
                        // StopEffect stops the particle after effects[0].lifeTime seconds.
                        BTimer.Instance.InvokeWithParams(config.effects[0].lifeTime, StopEffect, particle);
                    }
                    break;
            }
            switch (actor.actorId)
            {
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
        /// Receives the ParticleSystem passed as the timer's extra argument.
        /// </summary>
        private void StopEffect(params object[] paramers)
        {
            (paramers[0] as ParticleSystem).Stop();
        }
    }
}
