/*
 * Shows one player's nickname and animates the attack text from an old value to a new one. It uses
 * a TweenValue component on the text object.
 */
using Room;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 战斗界面中的玩家信息，包含：攻击力，防御力，身体恢复率，脉搏率，血糖
/// </summary>
public class UI_BattlePlayerInfo : MonoBehaviour
{
    public Image _head_img;
    public Text _playerNickName_tx;
    public Text _attack_tx;
    public Text _defensive_tx;
    public Text _restoring_tx;
    public Text _bloodflow_tx;
    public Slider _bloodflow_slider;

    private PlayerInfo _curPlayerInfo;

    /// <summary>
    /// 初始化玩家信息
    /// </summary>
    /// <param name="playerInfo"></param>
    public void InitPlayerInfo(PlayerInfo playerInfo)
    {
        _curPlayerInfo = playerInfo;
        _playerNickName_tx.text = _curPlayerInfo.userNickname;
    }

    /// <summary>
    /// Reuses the text's existing TweenValue or adds one. Each call replaces the from/to values and
    /// the handlers before starting again.
    /// </summary>
    public void UpdateAttack(int preValue, int afterValue)
    {
        TweenValue tv = _attack_tx.GetComponent<TweenValue>();
        if (tv == null)
        {
            tv = _attack_tx.gameObject.AddComponent<TweenValue>();
        }
        tv.from = preValue;
        tv.to = afterValue;
        tv.onChange = () =>
        {
            // The tweened value is cast to int, so 12.7 shows as "12".
            _attack_tx.text =((int)tv.value).ToString();
        };
        tv.onFinished = () =>
        {
         
        };

        tv.StartToChange();
    }
}
