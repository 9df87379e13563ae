/*
 * Loads four JSON tables from Resources once, then answers lookups by scanning a table row by row.
 * Init has to run before any lookup. Three of the property lookups log an error and return a
 * default object when their table is not loaded, and a lookup with no matching row also returns
 * that object untouched. Two helpers read a field as a string or as a whole number, turning JSON
 * null into an empty string or zero.
 */
using LitJson;
using UnityEngine;

namespace Res
{
    public class ResManager
    {
        private static ResManager instance;
        private ResManager() { }
        internal static ResManager Instance
        {
            get
            {
                return instance ?? (instance = new ResManager());
            }
        }
        internal bool hasInit { get; private set; }

        private JsonData actorsConfig;
        private JsonData skillsConfig;
        private JsonData battleMuiscConfig;
        private JsonData serialConfig;
        internal void Init()
        {
            // After one successful load, further calls do nothing, so Init can be called from
            // several places.
            if (!hasInit)
            {
                // A missing asset makes the as-cast yield null, and reading text then throws
                // before hasInit is set, so a later Init starts again from the first table.
                TextAsset actorTextInnerAsset = Resources.Load("Configs/ActorCards") as TextAsset;
                actorsConfig = JsonMapper.ToObject(actorTextInnerAsset.text);

                TextAsset skillTextInnerAsset = Resources.Load("Configs/SkillCards") as TextAsset;
                skillsConfig = JsonMapper.ToObject(skillTextInnerAsset.text);

                TextAsset battleMuiscTextInnerAsset = Resources.Load("Configs/BattleMuisc") as TextAsset;
                battleMuiscConfig = JsonMapper.ToObject(battleMuiscTextInnerAsset.text);

                TextAsset serialTextInnerAsset = Resources.Load("Configs/SerialList") as TextAsset;
                serialConfig = JsonMapper.ToObject(serialTextInnerAsset.text);

                hasInit = true;
            }
        }

        internal SolreTor.ActorProperties.Properties GetActorPropertiesFromTable(string actorId)
        {
            SolreTor.ActorProperties.Properties properties = new SolreTor.ActorProperties.Properties();
            if (actorsConfig == null)
            {
                Debug.LogError("ResManager未初始化");
                return properties;
            }

            for (int i = 0, count = actorsConfig.Count; i < count; i++)
            {
                JsonData skillData = actorsConfig[i];
                // The scan stops at the first row whose ID matches, so later rows with the same ID
                // are never read.
                if (skillData["ID"].Equals(actorId))
                {
                    properties.finger = GetStringFromJsonData(skillData, "Finger");
                    properties.hpMax = GetFloatFromJsonData(skillData, "HP");
                    properties.atk = GetFloatFromJsonData(skillData, "Atk");
                    properties.def = GetFloatFromJsonData(skillData, "Def");
                    properties.rec = GetFloatFromJsonData(skillData, "Rec");
                    // Movement speed is not taken from the table; it is always zero here.
                    properties.moveSpeed = 0;
                    break;
                }
            }
            return properties;
        }

        /// <summary>
        /// Maps a serial to the name column of the first row whose serial column equals it,
        /// returning null for a null or empty serial or when no row matches.
        /// </summary>
        public string GetChineseNameBySerial(string serial)
        {
            if (!string.IsNullOrEmpty(serial))
            {
                for (int i = 0, count = serialConfig.Count; i < count; i++)
                {
                    JsonData skillData = serialConfig[i];
                    if (serial.Equals((string)skillData["印刷id"]))
                    {
                        return (string)skillData["名称"];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Works in the opposite direction from GetChineseNameBySerial, finding the row by its
        /// client card id column and returning its serial, so chaining the two gives a card's name.
        /// The result is null for empty input, an unloaded table or no match.
        /// </summary>
        internal string GetSerialByCardId(string cardId)
        {
            if (!string.IsNullOrEmpty(cardId) && serialConfig != null)
            {
                for (int i = 0, count = serialConfig.Count; i < count; i++)
                {
                    JsonData skillData = serialConfig[i];
                    if (cardId.Equals((string)skillData["客户端id"]))
                    {
                        return (string)skillData["印刷id"];
                    }
                }
            }
            return null;
        }

        internal SolreTor.Skill.Properties GetSkillPropertiesFromTable(string skillId)
        {
            SolreTor.Skill.Properties properties = new SolreTor.Skill.Properties();
            if (actorsConfig == null)
            {
                Debug.LogError("ResManager未初始化");
                return properties;
            }

            for (int i = 0, count = skillsConfig.Count; i < count; i++)
            {
                JsonData skillData = skillsConfig[i];
                // When no skill row matches, the returned object keeps the defaults of a freshly
                // constructed Properties.
                if (skillData["ID"].Equals(skillId))
                {
                    properties.skillName = GetStringFromJsonData(skillData, "Name");
                    properties.value1 = GetFloatFromJsonData(skillData, "Value1");
                    properties.value2 = GetFloatFromJsonData(skillData, "Value2");
                    break;
                }
            }
            return properties;
        }

        internal BattleTisMuiscData GetBattleMuiscData(string muiscID)
        {
            BattleTisMuiscData battleTisMuiscData = new BattleTisMuiscData();
            if (battleMuiscConfig == null)
            {
                Debug.LogError("ResManager未初始化");
                return battleTisMuiscData;
            }
            for (int i = 0, count = battleMuiscConfig.Count; i < count; i++)
            {
                JsonData skillData = battleMuiscConfig[i];
                if (skillData["ID"].Equals(muiscID))
                {
                    // Id is filled only from a matched row, so it keeps its default when the music
                    // ID is not found.
                    battleTisMuiscData.Id = GetStringFromJsonData(skillData, "ID");
                    battleTisMuiscData.Sec = GetStringFromJsonData(skillData, "SEC");
                    break;
                }
            }
            return battleTisMuiscData;
        }

        private string GetStringFromJsonData(JsonData skillData, string key)
        {
            var jsonUrl = skillData[key];
            // A field holding JSON null gives an empty string; any other value goes through
            // LitJson's explicit string cast.
            return jsonUrl == null ? string.Empty : (string)jsonUrl;
        }

        /// <summary>
        /// Returns an int rather than a float. JSON null gives 0, a whole number (520) is read as
        /// written, and fractions truncate toward zero, so 12.7 becomes 12 and -1.5 becomes -1.
        /// </summary>
        private int GetFloatFromJsonData(JsonData skillData, string key)
        {
            var jsonvalue = skillData[key];
            return jsonvalue == null ? 0 : jsonvalue.IsInt ? (int)jsonvalue : (int)(double)jsonvalue;
        }
    }
}
