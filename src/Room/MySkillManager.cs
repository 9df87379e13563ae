/*
 * Builds skills from ID strings by overriding SkillManager's factory method. Each call creates a
 * new object with its parameterless constructor, so no instance is reused between calls. The IDs
 * "2001" through "2021" each map to the class with the matching number. Any other string,
 * including null, matches no case and gives back null.
 */
using SolreTor;

namespace Room
{
    /// <summary>
    /// 根据技能ID创建技能
    /// </summary>
    public class MySkillManager : SkillManager
    {
        public override Skill InstanceSkillById(string skillId)
        {
            // Stays null unless a case below matches; there is no default branch.
            Skill skill = null;
            switch (skillId)
            {
                case "2001":
                    skill = new Skill_2001();
                    break;
                case "2002":
                    skill = new Skill_2002();
                    break;
                case "2003":
                    skill = new Skill_2003();
                    break;
                case "2004":
                    skill = new Skill_2004();
                    break;
                case "2005":
                    skill = new Skill_2005();
                    break;
                case "2006":
                    skill = new Skill_2006();
                    break;
                case "2007":
                    skill = new Skill_2007();
                    break;
                case "2008":
                    skill = new Skill_2008();
                    break;
                case "2009":
                    skill = new Skill_2009();
                    break;
                case "2010":
                    skill = new Skill_2010();
                    break;
                case "2011":
                    skill = new Skill_2011();
                    break;
                case "2012":
                    skill = new Skill_2012();
                    break;
                case "2013":
                    skill = new Skill_2013();
                    break;
                case "2014":
                    skill = new Skill_2014();
                    break;
                case "2015":
                    skill = new Skill_2015();
                    break;
                case "2016":
                    skill = new Skill_2016();
                    break;
                case "2017":
                    skill = new Skill_2017();
                    break;
                case "2018":
                    skill = new Skill_2018();
                    break;
                case "2019":
                    skill = new Skill_2019();
                    break;
                case "2020":
                    skill = new Skill_2020();
                    break;
                case "2021":
                    skill = new Skill_2021();
                    break;
            }
            // A skill class with no case in the switch above cannot be created through this
            // method, even if the class exists; its ID returns null here.
            return skill;
        }
    }
}
