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
        // Fill is current EXP over the EXP needed at this level, e.g. 30 of 120 gives 0.25.
        float _fillrate = (float)Account.AccountManager.Instance.EXP / Formula.NeedExpToUpgrade(Account.AccountManager.Instance.Level);
        _lv_img.fillAmount = _fillrate;
    }
}
