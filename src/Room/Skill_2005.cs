/*
 * A Skill_ChtFlaAtkBack variant that adds a defense buff. On the authority side, OnStart picks the
 * enemy, computes addDef from both actors' Finger values with Skill_Utils.GetValueByFGResult and
 * broadcasts it before the base start runs. Each client stores the value in SetParamsOnClient and
 * applies it as Buff_2005 when the yinchang effect spawns.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Skill_2005 : Skill_ChtFlaAtkBack
    {
        int addDef;

        public Skill_2005()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2005");
            }
        }

        protected override void OnStart()
        {
            if (actor.HasAuthority)
            {
                addDef = 0;

                var actors = Actor.FindAllActorsInScene();
                for (int i = 0; i < actors.Length; i++)
                {
                    if (actors[i].actorProperties.Team != actor.actorProperties.Team)
                    {
                        target = actors[i] as MyActor;
                        targetIds = new uint[] { target.actorNetwork.netId.Value };
                    }
                }

                if (target)
                {
                    // value1 and value2 come from table row "2005". addDef stays 0 when no enemy
                    // is found.
                    addDef = Skill_Utils.GetValueByFGResult(actor.actorProperties.Finger, target.actorProperties.Finger, properties.value1, properties.value2);
                }

                this.BroadcastParams(addDef);
            }

        

            base.OnStart();
        }

        internal override void SetParamsOnClient(params int[] parames)
        {
            // Replaces the local value with the broadcast one, so every client applies the
            // authority's number.
            this.addDef = parames[0];
        }

        protected override void ClientSpawnYinChangEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            actor.AddBuff(new Buff_2005(this.addDef));
        }
    }
}
