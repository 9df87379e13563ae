namespace SolreTor
{
    public abstract class SkillManager
    {
        /// <summary>
        /// A new skill for the id, or null for an unknown id.
        /// </summary>
        public abstract Skill InstanceSkillById(string skillId);
    }
}
