using UnityEngine;

namespace SolreTor
{
    public abstract class Buff : ObjectUser
    {
        public enum Type
        {
            Buff,
            DeBuff,
        }

        /// <summary>
        /// The Type values under the name Skill_2021 compares with.
        /// </summary>
        public static class BuffType
        {
            public const Type DeBuff = Type.DeBuff;
        }

        /// <summary>
        /// OneSkill ends with the caster's skill, MyRoundEnd/EnemyRoundEnd at that round end, Forever only by RemoveBuff.
        /// </summary>
        public enum WayOfLife
        {
            OneSkill,
            Forever,
            MyRoundEnd,
            EnemyRoundEnd,
        }

        public enum ValueType
        {
            Atk,
            Def,
            Rec,
        }

        public class Value
        {
            public ValueType type;
            public int value;

            public Value(ValueType type, int value)
            {
                this.type = type;
                this.value = value;
            }
        }

        internal Value[] values;
        internal readonly Type type;
        internal readonly WayOfLife wayOfLife;
        protected float lifeTime;
        protected Actor actor;
        // Set at a round end; the actor removes the buff on its next Update.
        internal bool expired;

        protected Buff(Type type, WayOfLife wayOfLife) : this(type, wayOfLife, 0f)
        {
        }

        protected Buff(Type type, WayOfLife wayOfLife, float lifeTime)
        {
            this.type = type;
            this.wayOfLife = wayOfLife;
            this.lifeTime = lifeTime;
        }

        protected abstract void OnStart();
        protected abstract void OnUpdate();
        protected abstract void OnFinish();

        internal void Start(Actor actor)
        {
            this.actor = actor;
            OnStart();
        }

        internal void Update()
        {
            OnUpdate();
        }

        internal void Finish()
        {
            OnFinish();
        }

        /// <summary>
        /// MyActor.OnRoundEnd calls these while walking the buff list by index, so removal waits for the actor's Update.
        /// </summary>
        internal void OnMyRoundEndUsed()
        {
            if (wayOfLife == WayOfLife.MyRoundEnd)
            {
                expired = true;
            }
        }

        internal void OnEnemyRoundEndUsed()
        {
            if (wayOfLife == WayOfLife.EnemyRoundEnd)
            {
                expired = true;
            }
        }
    }
}
