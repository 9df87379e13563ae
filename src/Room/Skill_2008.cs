/*
 * A Skill_ChtFlaAtkBack variant that loads table row "2008" and, when the yinchang effect spawns
 * on a client, adds a Buff_2008 that takes no parameters.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Skill_2008 : Skill_ChtFlaAtkBack
    {
        public Skill_2008()
        {
            if (Res.ResManager.Instance.hasInit)
            {
                properties = Res.ResManager.Instance.GetSkillPropertiesFromTable("2008");
            }
        }

        protected override void ClientSpawnYinChangEffect(int effectIndex, Vector3 shootDirection, uint[] targetNetIds, HurtData hurtData)
        {
            actor.AddBuff(new Buff_2008());
        }
    }
}
