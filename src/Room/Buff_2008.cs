/*
 * Defence buff that lasts until the enemy's round ends. It holds a fixed Def entry and shows a
 * loaded effect under the actor while active. Start and finish both rebroadcast stats and raise
 * AddOrRemoveBuff with id 2008.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Buff_2008 : SolreTor.Buff
    {
        GameObject effect;

        public Buff_2008() : base(Type.Buff, WayOfLife.EnemyRoundEnd)
        {
            // The amount is fixed at 1000000 instead of coming from a constructor argument.
            values = new Value[] {new Value(ValueType.Def, 1000000)};
        }

        protected override void OnStart()
        {
            effect = Instantiate(Resources.Load("Effects/BuffAndSkill/900004")) as GameObject;
            effect.transform.SetParent(actor.transform, false);

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            // A literal label text is sent here instead of the Def amount used by the other
            // defence buffs.
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 2, true, "2008", "无敌");
        }

        protected override void OnUpdate()
        {
        }

        protected override void OnFinish()
        {
            // The spawned effect is removed before the stats are rebroadcast.
            if (effect)
                Destroy(effect);

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 2, false, "2008", string.Empty);
        }
    }
}
