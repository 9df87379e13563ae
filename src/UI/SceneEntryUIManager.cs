/*
 * Entry screen flow. Start hides the three panels and checks the app version. If an update is
 * needed the update panel opens; otherwise game setup and login follow. A valid saved id logs in
 * directly, and an invalid one opens the login panel. After login, the activated list is read
 * before the start panel appears. Buttons reach this class through BtnClickActionHandler using
 * string names.
 */
using Res;
using Room;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SceneEntryUIManager : MonoBehaviour
    {

        //检查版本更新界面
        public GameObject versionUpdatePanel;
        //用户登陆界面
        public GameObject userLoginPanel;
        //开始界面
        public GameObject panelStartGamePanel;

        public Text nickname;

        public Text version;

        // Use this for initialization

        void Awake()
        {
            if (Application.isEditor)
            {
            }
        }
        void Start()
        {
            // All three panels start hidden. The version check and login callbacks decide which
            // one is shown.
            versionUpdatePanel.SetActive(false);
            userLoginPanel.SetActive(false);
            panelStartGamePanel.SetActive(false);
            //进入场景后的初始化逻辑
            InitUnityConfig();
            CheckAPPVersion();
            // Shows the version and build values as "Version <name> Build <code>".
            version.text = "Version " + BTool.AppVersionName + " Build " + BTool.AppVersionCode;
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                QuitTip.Show();
            }
        }

        /// <summary>
        /// 配置Unity
        /// </summary>
        private void InitUnityConfig()
        {
            Debug.logger.Log("配置Unity");
            // Lets the app keep running while it is in the background.
            Application.runInBackground = true;
        }

        /// <summary>
        /// 检测APP版本
        /// </summary>
        private void CheckAPPVersion()
        {
            Debug.logger.Log("检测版本更新");
            bool needUpdate = Version.VersionManager.GetInstance().AppVersionNeedUpdate();

            // When an update is needed, setup stops here until the cancel button calls
            // InitGameConfig.
            if (needUpdate)
            {
                versionUpdatePanel.SetActive(true);
            }
            else
            {
                InitGameConfig();
            }
        }

        /// <summary>
        /// 游戏初始化
        /// </summary>
        private void InitGameConfig()
        {
            Debug.logger.Log("配置游戏");
            ResManager.Instance.Init();

            // The battle view mode is reset to AR on every pass through the entry screen.
            Global.Instance.currBattleSeeMode = Global.BattleSeeMode.AR;

            UserLoginAndRegist();
        }


        /// <summary>
        /// 登陆
        /// </summary>
        private void UserLoginAndRegist()
        {
            Debug.logger.Log("用户登陆和注册");
            Account.AccountManager.Instance.IsLocalOpenIdValid(CheckOpenIdValidCallback);
        }


        /// <summary>
        /// 检测本地的openid是否合法
        /// </summary>
        /// <param name="valid"></param>
        private void CheckOpenIdValidCallback(bool valid)
        {
            Debug.Log("CheckOpenIdValidCallback: " + valid);
            // Only a valid saved id skips the login panel.
            if (valid)
            {
                //用本地保存的openID注册（登录）
                Account.AccountManager.Instance.RegisterWithLocalOpenId(LoginSuccessCallback);
            }
            else
            {
                userLoginPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Button names are matched as exact strings, so they must equal the names the UI sends. An
        /// unknown name does nothing.
        /// </summary>
        public void BtnClickActionHandler(string btnName)
        {
            switch (btnName)
            {
                case "VersionConfirm":
                    {

                    }
                    break;
                // Cancelling dismisses the update panel and continues with the same setup path as
                // when no update is needed.
                case "VersionCancel":
                    {
                        versionUpdatePanel.SetActive(false);
                        InitGameConfig();
                    }
                    break;
                case "WeChatLogin":
                    {
                        OnBtnWeiXinCli();
                    }
                    break;
                case "QQLogin":
                    {
                        OnBtnQQCli();
                    }
                    break;
                case "GuestLogin":
                    {
                        OnBtnGuestCli();
                    }
                    break;
                case "StartGame":
                    {
                        OnBtnStartGameCli();
                    }
                    break;
                case "QuitGame":
                    {
                        Application.Quit();
                    }
                    break;

            }
        }

        /// <summary>
        /// 游客
        /// </summary>
        public void OnBtnGuestCli()
        {
            // Shows a confirmation first, and the guest login happens only in OnGuestConfirm.
            DialogConfirm.Show(Resources.Load("Prefabs/UI/DialogConfirm"), "游客将无法参与经验记录与战榜排行", OnGuestConfirm);

        }

        private void OnGuestConfirm()
        {
            // Guest info is set before entering the Lobby.
            Account.AccountManager.Instance.SetGuestInfo();
            OnBtnStartGameCli();
        }
        /// <summary>
        /// 开始游戏
        /// </summary>
        public void OnBtnStartGameCli()
        {
            Scene.SceneManager.Instance.LoadScene(Scene.SceneManager.SceneEnum.Lobby);

        }

        /// <summary>
        /// 微信
        /// </summary>
        public void OnBtnWeiXinCli()
        {
            // The editor and Windows builds use RegisterTest instead of the mobile login.
            if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                Account.AccountManager.Instance.RegisterTest(LoginSuccessCallback);
            }
            else
            {
                PanelWait.Show();
                // Hides the wait panel after 5 seconds even if no callback has come. The string
                // must match the method name PanelWaitHide.
                Invoke("PanelWaitHide", 5);
                // Platforms other than Android and iPhone only get the wait panel, which the
                // 5-second call removes.
                if (Application.platform == RuntimePlatform.Android)
                {
                    Account.AccountManager.Instance.GetUserInfoFromTencent(Account.AccountManager.LoginTypeEnum.Android_WeiXin, LoginSuccessCallback);
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Account.AccountManager.Instance.GetUserInfoFromTencent(Account.AccountManager.LoginTypeEnum.IOS_WeiXin, LoginSuccessCallback);
                }
            }
        }

        /// <summary>
        /// QQ
        /// </summary>
        public void OnBtnQQCli()
        {
            if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                Account.AccountManager.Instance.RegisterTest(LoginSuccessCallback);
            }
            else
            {
                PanelWait.Show();
                Invoke("PanelWaitHide", 5);
                if (Application.platform == RuntimePlatform.Android)
                {
                    Account.AccountManager.Instance.GetUserInfoFromTencent(Account.AccountManager.LoginTypeEnum.Android_QQ, LoginSuccessCallback);
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    Account.AccountManager.Instance.GetUserInfoFromTencent(Account.AccountManager.LoginTypeEnum.IOS_QQ, LoginSuccessCallback);
                }
            }
        }

        /// <summary>
        /// 登录成功回调
        /// </summary>
        /// <param name="success"></param>
        private void LoginSuccessCallback(bool success)
        {
            if (success)
            {
                // A successful login still has to read the activated list before the start panel
                // appears.
                Activate.ActivateManager.Instance.ReadActivedList(ReadActivedListCallback);
            }
            else
            {
                PanelWait.Hide();
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "登录失败！");
            }
        }

        private void ReadActivedListCallback(bool success)
        {
            // The wait panel is hidden in both outcomes.
            PanelWait.Hide();
            if (success)
            {
                userLoginPanel.SetActive(false);
                panelStartGamePanel.SetActive(true);
                nickname.text = Account.AccountManager.Instance.UserNickname;
            }
            else
            {
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "获取激活列表失败！");
            }
        }
        private void PanelWaitHide()
        {
            PanelWait.Hide();
        }
    }
}
