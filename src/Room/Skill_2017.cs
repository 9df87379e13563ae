/*
 * Works in two steps. On the authority side, OnStart picks the enemy, computes addHP from both
 * actors' Finger values and table values value1/value2, and broadcasts it. SetParamsOnClient then
 * adds Buff_2017 and starts either the flash or, when there is no flash animation, the
 * normal-attack animation and effects.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    /// <summary>
    /// Heal buff scaled by the finger comparison, followed by a simple attack. The buff and attack
    /// start on each client once the parameter arrives.
    /// </summary>
    public class Skill_2017 : Skill_SimpleAtk
    {
        public Skill_2017() : base(MyActor.pugongSkillIndex)
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2017");
            }
        }

        protected override void OnStart()
        {
            // Unlike Skill_2018, OnStart starts neither the flash nor the attack. Both wait for
            // SetParamsOnClient.
            flow = Flow.None;
            ChangeSkillIndexTo(MyActor.pugongSkillIndex);

            if (actor.HasAuthority)
            {
                var actors = Actor.FindAllActorsInScene();
                // The last actor of another team in scene order becomes target and the only entry
                // in targetIds.
                for (int i = 0; i < actors.Length; i++)
                {
                    if (actors[i].actorProperties.Team != actor.actorProperties.Team)
                    {
                        target = actors[i] as MyActor;
                        targetIds = new uint[] { target.actorNetwork.netId.Value };
                    }
                }

                int addHP = 0;

                if (target)
                {
                    // addHP stays 0 when no enemy is found, and the buff is then added with 0.
                    addHP = Skill_Utils.GetValueByFGResult(actor.actorProperties.Finger, target.actorProperties.Finger, properties.value1, properties.value2);
                }

                this.BroadcastParams(addHP);
            }
        }

        internal override void SetParamsOnClient(params int[] parames)
        {
            int addHP = parames[0];
            // The buff is added before the flash or attack starts, on each side that receives the
            // broadcast.
            this.actor.AddBuff(new Buff_2017(addHP));

            if(HaveFlashAnim())
            {
                StartFlash();
            }
            else
            {
                ChangeSkillIndexTo(MyActor.pugongSkillIndex);
                PlaySkillAnim(true);

                ExcuteAtkEffects();
            }
        }
    }
}
