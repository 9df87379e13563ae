/*
 * Loads the "2020" skill properties when the resource manager is ready, and on the YinChang client
 * callback adds a DeBuff_2020 to the first target instead of spawning a prefab.
 */
using SolreTor;
using UnityEngine;
using Res;
using UI;

namespace Room {
    public class Skill_2020: Skill_ChtFlaAtkBack {//缠绕
        public Skill_2020() {
            if ( ResManager.Instance.hasInit ) {
                this.properties = ResManager.Instance.GetSkillPropertiesFromTable("2020");
            }
        }

        protected override void ClientSpawnYinChangEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData) {
            this.targetIds = targetNetIds;
            // If no actor matches the ids, target keeps whatever value it held before this call.
            Actor[] others = Actor.FindNetActorsByIds(targetNetIds);
            if ( others.Length > 0 ) {
                this.target = others[0] as MyActor;
            }
            if ( this.target ) {//给目标添加上控制debuff
                this.target.AddBuff(new DeBuff_2020());
            }
        }
    }

}
