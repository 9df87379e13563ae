/*
 * Uses the same single shared tip scheme as the bottom tip, for a tip in the centre of the screen
 * built from "UI/TipCenter". Each SetContent call starts the tip at triple size and zero alpha,
 * then tweens it to normal size with a bounce while fading it in, with no initial wait. Hide, or a
 * positive time, plays the exit and destroys the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TipCenter : MonoBehaviour
{

    public Text text;
    RectTransform trans;
    BMath.KB kb;
    float time;
    static TipCenter currTip;

    /// <summary>
    /// 在屏幕中央显示
    /// </summary>
    /// <param name="word"></param>
    public static void Show(string word) {
        Show(word, 0);
    }
    /// <summary>
    /// 在屏幕中央显示
    /// </summary>
    /// <param name="word"></param>
    public static void Show(string word, float time)
    {
        if (!currTip)
        {
            GameObject tipObj = GameObject.Instantiate(Resources.Load<GameObject>("UI/TipCenter"));
            tipObj.transform.SetParent(GameObject.Find("Canvas").transform, false);
            currTip = tipObj.GetComponent<TipCenter>();
            currTip.trans = tipObj.GetComponent<RectTransform>();
            currTip.kb = new BMath.KB(2, 350, 8, 900);
            // Applied only on creation; a later Show with a different time on a live tip keeps the
            // old value.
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
        // Starting at 3x and alpha 0, the state OutAndDel ends in, makes the entrance mirror the
        // exit.
        BTween.Scale(transform, Vector3.one * 3);
        BTween.Alpha(transform, 0);
        text.text = word;
        trans.sizeDelta = new Vector2(kb.k * text.text.Length + kb.b, trans.sizeDelta.y);
        BTween.Scale(transform, Vector3.one, 0.6f, BTween.EaseType.BounceEaseOut);
        BTween.Alpha(transform, 1, 0.4f);
        if (time > 0)
        {
            yield return new WaitForSeconds(time);
            OutAndDel();
        }
    }

    void OutAndDel()
    {
        // The scale tween receives Del, which destroys the tip; the alpha fade runs over the same
        // half second.
        BTween.Scale(transform, Vector3.one * 3, 0.5f, BTween.EaseType.BackEaseIn, Del);
        BTween.Alpha(transform, 0, 0.5f);
    }

    void Del()
    {
        Destroy(gameObject);
    }
}
