/*
 * Shows the result of a prize draw as one of two pop-ups. SetContent activates either the lose
 * dialog or the success dialog and scales the chosen one up from zero. On a win it also loads the
 * prize picture through a PhotosLoader, fills in the prize name and claim code, and keeps the code
 * for Copy. Every button handler destroys the whole object, and SuccessGetPrize also opens a
 * code-entry dialog under the same parent. The loader created on a win is released in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogPrizeDrawResult : MonoBehaviour
{

    public GameObject dialogLose;
    public GameObject dialogSuccess;
    public Image prizeImage;
    public Text prizeName;
    public Text codeRemind;
    string code;
    PhotosLoader mPhotosLoader;

    void OnDestroy()
    {
        if (mPhotosLoader != null)
        {
            mPhotosLoader.Destroy();
        }
    }

    void Awake()
    {
        // Both dialogs start collapsed to zero scale so that SetContent can animate the chosen one
        // up to full size.
        BTween.Scale(dialogLose.transform, Vector3.zero);
        BTween.Scale(dialogSuccess.transform, Vector3.zero);
    }

    /// <summary>
    /// 设置弹框内容
    /// </summary>
    /// <param name="success">是否抽中</param>
    /// <param name="picUrl">图片地址</param>
    /// <param name="prizeName">奖品名称</param>
    /// <param name="code">领取码</param>
    public void SetContent(bool success,string picUrl,string prizeName,string code)
    {
        dialogLose.SetActive(!success);
        dialogSuccess.SetActive(success);
        if (success)
        {
            BTween.Scale(dialogSuccess.transform, Vector3.one,0.5f,BTween.EaseType.BackEaseOut);
            this.code = code;

            mPhotosLoader = new PhotosLoader();
            // The cache name is the text after the last slash, so "a/b/p1.png" is cached as
            // "p1.png"; picUrl must not be null here.
            string[] urlItems = picUrl.Split('/');
            string cacheName = urlItems[urlItems.Length - 1];
            mPhotosLoader.LoadAndSetPhoto(prizeImage, picUrl, cacheName, false);
            this.prizeName.text = prizeName;
            codeRemind.text = "领取码:"+code;
        }
        else
        {
            BTween.Scale(dialogLose.transform, Vector3.one, 0.5f, BTween.EaseType.BackEaseOut);
        }
    }

    /// <summary>
    /// 未中奖弹框的关闭
    /// </summary>
    public void LoseConfirm()
    {
        Destroy(gameObject);
    }

    public void Copy()
    {
        // The editor goes into a static field of DialogInputPrizeCode. OnFocus selects its text so
        // that Copy puts the whole code on the system clipboard.
        DialogInputPrizeCode.mTextEditor = new TextEditor();
        DialogInputPrizeCode.mTextEditor.text = code;
        DialogInputPrizeCode.mTextEditor.OnFocus();
        DialogInputPrizeCode.mTextEditor.Copy();

        DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "号码:"+code+"\n复制成功\n请关闭窗口后点击领取奖品");
    }

    /// <summary>
    /// 中奖弹框的确认
    /// </summary>
    public void SuccessConfirm()
    {
        Destroy(gameObject);
    }

    public void SuccessGetPrize()
    {
        // Destroy only takes effect at the end of the frame, so transform.parent is still valid
        // for parenting the new dialog below.
        Destroy(gameObject);
        GameObject inputPrizeCodeDialog = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/DialogInputPrizeCode"));
        inputPrizeCodeDialog.transform.SetParent(transform.parent, false);
    }
}
