using UnityEngine;
using System.Collections.Generic;

namespace SolreTor
{
    public class ActorCombat : MonoBehaviour
    {
        /// <summary>
        /// One effect of a skill config: a particle mounted on the actor, or a prefab spawned at createPoint.
        /// </summary>
        [System.Serializable]
        public class Effect
        {
            public GameObject particle;
            public Transform createPoint;
            public float spawnDelay;
            public float lifeTime;
            public float flySpeed;
            public List<AudioClip> sounds = new List<AudioClip>();
        }

        /// <summary>
        /// Set in the inspector: 0 normal attack, 5 chant, 6 flash.
        /// </summary>
        [System.Serializable]
        public class SkillConfig
        {
            public string animName;
            public List<Effect> effects = new List<Effect>();
            // The caster, filled by the skill when it takes this config.
            internal Actor actor;
        }

        public List<SkillConfig> skillConfigs = new List<SkillConfig>();

        internal Skill currSkill;

        Actor actor;
        SkillManager skillManager;
        // One instance per skill id, reused on every cast.
        Dictionary<string, Skill> skills = new Dictionary<string, Skill>();

        void Awake()
        {
            actor = GetComponent<Actor>();
        }

        void Update()
        {
            if (currSkill != null)
            {
                currSkill.Update();
            }
        }

        internal void SetSkillManager(SkillManager skillManager)
        {
            this.skillManager = skillManager;
        }

        /// <summary>
        /// skillIndex and forEditorMode go out as 0 and false: each skill starts at the config its constructor names.
        /// </summary>
        internal void ExecuteSkill(string skillId)
        {
            if (actor.Connected)
            {
                actor.actorNetwork.ExecuteSkill(skillId, 0, false);
            }
            else
            {
                ExecuteSkillOnClient(skillId, 0, false);
            }
        }

        /// <summary>
        /// Unknown ids and dead actors do nothing; a skill still running is interrupted.
        /// </summary>
        internal void ExecuteSkillOnClient(string skillId, int skillIndex, bool forEditorMode)
        {
            if (actor.HasDie)
            {
                return;
            }
            Skill skill;
            if (!skills.TryGetValue(skillId, out skill))
            {
                skill = skillManager.InstanceSkillById(skillId);
                if (skill == null)
                {
                    return;
                }
                skills.Add(skillId, skill);
            }
            if (currSkill != null)
            {
                currSkill.Interrupt();
            }
            currSkill = skill;
            skill.Start(actor);
        }
    }
}
