/*
 * Defence buff that lasts until the enemy's round ends and stores a single Def entry. At start it
 * attaches a loaded effect to the actor, republishes stats and raises AddOrRemoveBuff with id
 * 2007. At finish it removes the effect and sends the matching removal event.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Buff_2007 : SolreTor.Buff
    {
        GameObject effect;

        public Buff_2007(int addDef) : base(Type.Buff, WayOfLife.EnemyRoundEnd)
        {
            values = new Value[] { new Value(ValueType.Def, addDef) };
        }

        protected override void OnStart()
        {
            effect = Instantiate(Resources.Load("Effects/BuffAndSkill/900003")) as GameObject;
            // The effect is attached with worldPositionStays false, so its prefab position is kept
            // relative to the actor.
            effect.transform.SetParent(actor.transform, false);

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            // The label reads "+" and the Def amount, for example "+25".
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 2, true, "2007", "+" + values[0].value);
        }

        protected override void OnUpdate()
        {
        }

        protected override void OnFinish()
        {
            if (effect)
                Destroy(effect);

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 2, false, "2007", string.Empty);
        }
    }
}
