/*
 * Lobby scene root. On the first Start in the process it requests the notice; every Start
 * registers two resource folders with BUNetManager. The static noticeIsShowed flag is set as soon
 * as the request is sent, so a failed request is not retried on later lobby loads. Escape shows
 * the quit prompt.
 */
using UnityEngine;
using SimpleJSON;
using Notice;
using Http = Net.HttpService;

namespace UI
{
    public class SceneLobby : MonoBehaviour
    {
        /// <summary>
        /// 是否显示了公告 true:显示过 false:没有显示过
        /// </summary>
        public static bool noticeIsShowed = false;

        void Start()
        {
            if (!noticeIsShowed)
            {
                Notice.NoticeManager.Instance.GetNoticeUrl(ShowNotice);
                noticeIsShowed = true;
            }

            BUNetManager.Instance.RegisterNetObjects("NetObjects");
            BUNetManager.Instance.RegisterNetObjects("Prefabs/Battle/Actor");
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                QuitTip.Show();
            }
        }

        void ShowNotice(Http.ResultType resultType, string result)
        {
            PanelWait.Hide();
            Debug.logger.Log(resultType + "||" + result);

            if (resultType == Http.ResultType.Success)
            {
                JSONNode root = JSON.Parse(result).AsObject;
                if (root != null)
                {
                    GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/PanelNotice"));
                    go.transform.SetParent(transform, false);
                    // The notice image URL is the account server root plus the reply's url field;
                    // the panel is parented to this lobby object.
                    string url = Account.AccountManager.Instance.ServerUrl + Activate.JSONUtilities.GetString(root, "url");
                    PhotosLoader photosLoader = new PhotosLoader();
                    photosLoader.LoadAndSetPhoto(go.GetComponent<PanelNotice>().noticeImage, url, "notice", 1920, false);
                }
            }
        }
    }
}
