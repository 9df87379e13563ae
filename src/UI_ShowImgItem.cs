/*
 * Displays a captured screenshot and shares its encoded bytes to WeChat chat or Moments. Both
 * share buttons overwrite one file in persistent storage and pass its path to the sharing plugin;
 * they do nothing until Init has stored the bytes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class UI_ShowImgItem : MonoBehaviour
{
    private const string shareFileName = "for_share.jpg";

    public Image _img;
    private byte[] _pic_bytes;

    public void Init(Texture2D texture,byte[]bytes)
    {
        if (texture == null)
        {
            return;
        }

        _pic_bytes = bytes;
        // The sprite rectangle is the full screen size, so the texture must be at least that
        // large.
        _img.sprite =Sprite.Create(texture,new Rect(0,0,Screen.width,Screen.height),Vector2.zero);
    }

    public void Btn_ShareToWeiXin()
    {
        if (_pic_bytes == null)
        {
            return;
        }

        string strPath = Application.persistentDataPath + "/" + shareFileName;
        File.WriteAllBytes(strPath, _pic_bytes);

        Fancy.SocialShare.Instance().ShareImageToWeixin(strPath);
    }

    public void Btn_ShareToWeiXinPY()
    {
        if (_pic_bytes == null)
        {
            return;
        }
        
        string strPath = Application.persistentDataPath + "/" + shareFileName;
        File.WriteAllBytes(strPath, _pic_bytes);

        Fancy.SocialShare.Instance().ShareImageToWeixinMoments(strPath);
    }

    public void Btn_Close()
    {
        Destroy(this.gameObject);
    }
}
