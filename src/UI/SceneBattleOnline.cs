using Room;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// 对局中的UI管理
    /// </summary>
    public class SceneBattleOnline : MonoBehaviour
    {
    }
}
