/*
 * Shows one prize record row, and copies its code to the clipboard through a TextEditor kept on
 * DialogInputPrizeCode, then confirms in a dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrizeRecordItem : MonoBehaviour
{
	public Text prizeName;
	public Text code;
	public Text state;

	public void SetContent(string prizeName, string code, string state)
	{
		this.prizeName.text = prizeName;
		this.code.text = code;
		// Only the one state string compared here is tinted yellow with a rich-text color tag;
		// other states show as given.
		this.state.text = "未兑换".Equals(state) ? "<color=#ffff00>" + state + "</color>" : state;
	}

	public void CopyCode()
	{
		DialogInputPrizeCode.mTextEditor = new TextEditor();
		DialogInputPrizeCode.mTextEditor.text = code.text;
		DialogInputPrizeCode.mTextEditor.OnFocus();
		DialogInputPrizeCode.mTextEditor.Copy();

		DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "号码:" + code.text + "\n复制成功\n请关闭窗口后点击领取奖品");
	}
}
