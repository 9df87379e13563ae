using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数字文本：保存最后一次设置的值，并显示在同一物体的 Text 上
/// </summary>
public class BText : MonoBehaviour
{
    string content;

    public string text
    {
        get
        {
            // Before the first set, the label's own text is the value.
            if (content == null)
            {
                Text label = GetComponent<Text>();
                return label ? label.text : string.Empty;
            }
            return content;
        }
        set
        {
            content = value;
            Text label = GetComponent<Text>();
            if (label)
            {
                label.text = value;
            }
        }
    }
}
