using UnityEngine;
using UnityEngine.UI;

public class UI_BattleVictory : MonoBehaviour
{
    public Text _lv_tx;
    public Image _lv_img;
    public Text _addExp_tx;
    public Text _addPoint_tx;

    /// <summary>
    /// 設定獲得經驗值
    /// </summary>
    public void SetData(int addExp, int addPoint)
    {
        // Level and EXP are read from the account, so it must be updated before this call.
        _lv_tx.text = "LV." + Account.AccountManager.Instance.Level;
        _addExp_tx.text ="+"+addExp;
        _addPoint_tx.text ="+" +addPoint;
        // Fill is progress within the current level, as in the lobby: level 3 with 200 EXP gives (200-150)/150.
        float _fillrate = (float)(Account.AccountManager.Instance.EXP - Formula.LevelToExp(Account.AccountManager.Instance.Level)) / Formula.NeedExpToUpgrade(Account.AccountManager.Instance.Level + 1);
        _lv_img.fillAmount = _fillrate;
    }
}
