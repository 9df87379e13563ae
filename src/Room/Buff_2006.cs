/*
 * Permanent defence buff with a single Def entry. At start it spawns a loaded effect under the
 * actor and raises AddOrRemoveBuff with id 2006 and a "+" label. At finish it destroys that effect
 * and sends the removal event, and it republishes the actor's stats at both points.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Buff_2006 : SolreTor.Buff
    {
        GameObject effect;

        public Buff_2006(int addDef) : base(Type.Buff, WayOfLife.Forever)
        {
            values = new Value[] { new Value(ValueType.Def, addDef) };
        }

        protected override void OnStart()
        {
            effect = Instantiate(Resources.Load("Effects/BuffAndSkill/900002")) as GameObject;
            // With worldPositionStays false, the prefab's own position is kept as an offset
            // relative to the actor.
            effect.transform.SetParent(actor.transform, false);

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 2, true, "2006", "+" + values[0].value);
        }

        protected override void OnUpdate()
        {
        }

        protected override void OnFinish()
        {
            // The check prevents calling Destroy on an effect that is already gone.
            if (effect)
                Destroy(effect);

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 2, false, "2006", string.Empty);
        }
    }
}
