/*
 * Starts a skill at MyActor.pugongSkillIndex. On the side with authority, it first picks an enemy
 * from all actors in the scene as the target and stores that enemy's net ID. It then adds a
 * Buff_2019 heal of properties.value1. Finally it flashes if a flash animation exists, or else
 * plays the animation and attack effects.
 */
using SolreTor;
using UnityEngine;
using Res;
using UI;

namespace Room {
    public class Skill_2019: Skill_SimpleAtk {//电光火石
        public Skill_2019() : base(MyActor.pugongSkillIndex) {
            if ( ResManager.Instance.hasInit ) {
                this.properties = ResManager.Instance.GetSkillPropertiesFromTable("2019");
            }
        }

        protected override void OnStart() {
            ChangeSkillIndexTo(MyActor.pugongSkillIndex);
            if ( this.actor.HasAuthority ) {
                SolreTor.Actor[] others = Actor.FindAllActorsInScene();
                // Each enemy found overwrites the previous one, so the last enemy in the array
                // becomes the target. If there are no enemies, target and targetIds keep their
                // earlier values.
                for(int i=0;i<others.Length;i++ ) {
                    if ( others[i].actorProperties.Team != this.actor.actorProperties.Team ) {
                        this.target = others[i] as MyActor;
                        this.targetIds = new uint[] { this.target.actorNetwork.netId.Value };
                    }
                }
            }
            // The heal buff is added wherever OnStart runs, not only on the side with authority.
            this.actor.AddBuff(new Buff_2019(this.properties.value1));
            if(HaveFlashAnim()) {//有闪现
                this.StartFlash();
            }else {//无闪现
                ChangeSkillIndexTo(MyActor.pugongSkillIndex);
                PlaySkillAnim(true);
                ExcuteAtkEffects();
            }
        }

    }
}
