/*
 * Defence buff that lasts until the enemy's round ends and holds a single Def entry. On start it
 * spawns a loaded effect at the actor's hurt point, rebroadcasts stats and raises AddOrRemoveBuff
 * with id 2005. On finish it destroys the effect and raises the matching removal event.
 */
using UnityEngine;
using SolreTor;

namespace Room
{
    public class Buff_2005 : SolreTor.Buff
    {
        GameObject effect;

        public Buff_2005(int addDef) : base(Type.Buff, WayOfLife.EnemyRoundEnd)
        {
            values = new Value[] { new Value(ValueType.Def, addDef) };
        }

        protected override void OnStart()
        {
            effect = Instantiate(Resources.Load("Effects/BuffAndSkill/900001")) as GameObject;
            // The effect goes under HurtPoint when the actor has one, and under actor.trans
            // otherwise.
            effect.transform.SetParent(actor.HurtPoint ? actor.HurtPoint : actor.trans, false);
            // Zeroing the local position centres the effect on the chosen parent.
            effect.transform.localPosition = Vector3.zero;

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            // The label is "+" followed by addDef, so 20 shows "+20".
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 2, true, "2005", "+" + values[0].value);
        }

        protected override void OnUpdate()
        {
        }

        protected override void OnFinish()
        {
            if (effect)
                Destroy(effect);

            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 2, false, "2005", string.Empty);
        }
    }
}
