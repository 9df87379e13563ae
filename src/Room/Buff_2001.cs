/*
 * Attack buff that lasts for one skill and holds a single Atk entry. When it starts and when it
 * finishes, it rebroadcasts the actor's stats and raises AddOrRemoveBuff with id 2001.
 */
using SolreTor;

namespace Room
{
    public class Buff_2001 : Buff
    {
        public Buff_2001(int addAtk) : base(Type.Buff, WayOfLife.OneSkill)
        {
            // addAtk is stored as given, with no range check.
            values = new Value[] { new Value(ValueType.Atk, addAtk)};
        }

        protected override void OnStart()
        {
            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            // true marks the buff as added, and the text is "+" followed by the stored amount, so
            // addAtk 30 shows "+30". OnFinish sends false and an empty text.
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 1, true, "2001", "+" + values[0].value);
        }

        protected override void OnUpdate()
        {
        }

        protected override void OnFinish()
        {
            (actor.actorProperties as MyActorProperties).SendPropertiesEvent();
            EventManager.SendEvent(EventNames.AddOrRemoveBuff, actor.HasAuthority, 1, false, "2001", string.Empty);
        }
    }
}
