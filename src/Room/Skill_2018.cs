/*
 * Adds Buff_2018 from the table's value1 and then starts the flash or, when there is no flash
 * animation, the normal attack, all inside OnStart without a broadcast. Only target selection is
 * limited to the authority side.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Skill_2018 : Skill_SimpleAtk
    {
        public Skill_2018() : base(MyActor.pugongSkillIndex)
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2018");
            }
        }

        protected override void OnStart()
        {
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
            }

            // Outside the authority check, so each side adds the buff from its own
            // properties.value1.
            this.actor.AddBuff(new Buff_2018(this.properties.value1));

            if (HaveFlashAnim())
            {
                StartFlash();
            }
            else
            {
                // Used only without a flash animation: this plays the normal-attack animation and
                // its effects right away.
                ChangeSkillIndexTo(MyActor.pugongSkillIndex);
                PlaySkillAnim(true);

                ExcuteAtkEffects();
            }
        }
    }
}
