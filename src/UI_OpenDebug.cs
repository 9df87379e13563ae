/*
 * Toggles the static _isDebugMode flag and relabels the button to name the action the next click
 * performs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_OpenDebug : MonoBehaviour {

    public  static bool _isDebugMode = false;
    public Text _text;
	public void Btn_Open()
    {
        if (_isDebugMode)
        {
            _text.text = "打开调试模式";
            _isDebugMode = false;
        }
        else
        {
            _text.text = "关闭调试模式";
            _isDebugMode = true;
        }
    }
}
