/*
 * Two-step prize claim dialog. The first step takes the prize code and the second takes the
 * receiver's name, phone and address. Submitting builds a JSON object, encrypts it with the RSA
 * public key into Base64 and posts it with the prize-draw bearer token. The reply closes the
 * dialog and shows an alert. A wait panel covers the screen between the post and its callback.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Http = Net.HttpService;

public class DialogInputPrizeCode : MonoBehaviour
{
    public InputField codeInput;
    public InputField nameInput;
    public InputField phoneInput;
    public InputField addressInput;

    public GameObject dialog1;
    public GameObject dialog2;

    /// <summary>
    /// Static, so a caller can fill it before this dialog is created, and Start copies its text
    /// into the code field.
    /// </summary>
    public static TextEditor mTextEditor;

    /// <summary>
    /// Field names become the JSON keys sent to the server, so renaming a field changes the
    /// request.
    /// </summary>
    private struct SubmitInfoStrcu
    {
        public string uuid;
        public string name;
        public string mobile;
        public string address;
    }
    void Start()
    {
        // Always opens on the code step, whatever state the prefab was saved in.
        dialog1.SetActive(true);
        dialog2.SetActive(false);
        if (mTextEditor != null)
        {
            codeInput.text = mTextEditor.text;
        }
    }

    /// <summary>
    /// Only moves to the address step when the code is non-empty. The code itself is not checked
    /// here.
    /// </summary>
    public void Confirm()
    {
        if (string.IsNullOrEmpty(codeInput.text))
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "请输入中奖码!");
        }
        else
        {
            dialog1.SetActive(false);
            dialog2.SetActive(true);
        }
    }

    public void Submit()
    {
        // Fields are checked in the order name, phone, address, and only the first empty one
        // raises an alert.
        if (string.IsNullOrEmpty(nameInput.text))
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "请输入收货人名字!");
        }
        else if (string.IsNullOrEmpty(phoneInput.text))
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "请输入收货人电话!");
        }
        else if (string.IsNullOrEmpty(addressInput.text))
        {
            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "请输入收货地址!");
        }
        else
        {
            SubmitInfo();
        }
    }

    private void SubmitInfo()
    {
        SubmitInfoStrcu infoStrcu = new SubmitInfoStrcu();
        infoStrcu.uuid = codeInput.text;
        infoStrcu.name = nameInput.text;
        infoStrcu.mobile = phoneInput.text;
        infoStrcu.address = addressInput.text;

        // This overload turns the struct into a JSON string. The callback uses another overload
        // that parses a string into JsonData.
        string jsonStr = JsonDb.Parse(infoStrcu);

        // The server receives only this encrypted Base64 text, under the single body key "data".
        string encryJson = Fancy.RSA.EncryptedBase64WithPublicPem(jsonStr, Fancy.RSA.kRSAPublicKeyPem);

        Dictionary<string, string> header = new Dictionary<string, string>{
            {"Authorization", "Bearer "+PanelPrizeDraw.Token}
        };
        Dictionary < string ,string > body = new Dictionary<string, string>
        {
            { "data", encryJson }
        };

        Http.Post(Global.serverUrl + "/api/users/receive_prize", body, header, SubmitInfoCallback);

        // Shown after the request starts and hidden first thing in SubmitInfoCallback.
        PanelWait.Show();
    }

    private void SubmitInfoCallback(Http.ResultType resultType, string result)
    {
        PanelWait.Hide();
        // The dialog is destroyed before the result is known, so every outcome, including failure,
        // leaves it closed and the user must reopen it to retry.
        Close();
        Debug.Log("SubmitInfoCallback:" + result);
        // A result type outside these three cases shows no alert.
        switch (resultType)
        {
            case Http.ResultType.NoNetwork:
                {
                    DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "无法连接网络!");
                }
                break;
            case Http.ResultType.LoadFailed:
                {
                    DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "服务器错误!");
                }
                break;
            case Http.ResultType.Success:
                {
                    JsonData data = JsonDb.Parse(result);

                    // Shows the server's errmsg text even on success, so the reply is expected to
                    // carry a string errmsg field.
                    string content = (string)data["errmsg"];
                    DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", content);
                }
                break;
        }
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
