/*
 * Fills a buff slot with the given text and the sprite named icon from Resources/UI/BuffsIcon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_BuffItem : MonoBehaviour
{
    public Image _img;
    public Text _sec;

    public void Init(string icon, string sec)
    {
        _sec.text = sec;
        Sprite _icon = Resources.Load("UI/BuffsIcon/" + icon, typeof(Sprite)) as Sprite;
        _img.sprite = _icon;
    }

}
