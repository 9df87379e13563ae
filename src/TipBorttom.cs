/*
 * Shows one shared text tip at a time, built from the "UI/TipBorttom" prefab under the object
 * named Canvas. Show creates the tip if none exists and starts a content coroutine on it. The tip
 * stays until Hide is called or its timer runs out, then scales out and destroys itself, and
 * OnDestroy clears the static slot so the next Show builds a new tip.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TipBorttom : MonoBehaviour
{

    public Text text;
    RectTransform trans;
    BMath.KB kb;
    float time;
    static TipBorttom currTip;

    public static void Show(string word) {
        Show(word, 0);
    }
    /// <summary>
    /// 显示提示
    /// </summary>
    /// <param name="word"></param>
    public static void Show(string word, float time)
    {
        // Unity's bool conversion treats a destroyed tip as false, so a tip that has been deleted
        // is rebuilt here.
        if (!currTip)
        {
            GameObject tipObj = GameObject.Instantiate(Resources.Load<GameObject>("UI/TipBorttom"));
            tipObj.transform.SetParent(GameObject.Find("Canvas").transform, false);
            currTip = tipObj.GetComponent<TipBorttom>();
            currTip.trans = tipObj.GetComponent<RectTransform>();
            currTip.kb = new BMath.KB(4, 300, 15, 900);
            // Set only when the tip is created, so Show calls on an existing tip keep the first
            // delay; zero or less means it never hides by itself.
            currTip.time = time;
        }
        currTip.StartCoroutine(currTip.SetContent(word));
    }

    /// <summary>
    /// 隐藏当前的显示
    /// </summary>
    public static void Hide()
    {
        if (currTip)
        {
            currTip.OutAndDel();
        }
    }

    void OnDestroy()
    {
        currTip = null;
    }

    IEnumerator SetContent(string word)
    {
        BTween.Scale(transform, Vector3.zero);
        text.text = word;
        // Width grows linearly with the character count through kb.k and kb.b; the height is kept.
        trans.sizeDelta = new Vector2(kb.k * text.text.Length + kb.b, trans.sizeDelta.y);
        yield return new WaitForSeconds(1f);
        BTween.Scale(transform, Vector3.one, 1, BTween.EaseType.ElasticEaseOut);
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
            OutAndDel();
        }
    }

    void OutAndDel()
    {
        BTween.Scale(transform, Vector3.one * 3, 0.5f, BTween.EaseType.BackEaseIn, Del);
        BTween.Alpha(transform, 0, 0.5f);
    }

    void Del()
    {
        Destroy(gameObject);
    }
}
