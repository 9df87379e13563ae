/*
 * The lobby header shows name, level, experience bar and points from AccountManager, filled once
 * in Start. Logged-in users get their avatar through a PhotosLoader cached by open id, which is
 * released in OnDestroy; guests see zeros. Tapping the head asks for confirmation, then logs out
 * and returns to the entry scene.
 */
using Scene;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// 大厅视图的头像和积分等状态控制
    /// </summary>
    public class PanelLobbyUp : MonoBehaviour
    {
        public Image photo;
        public Text nameText;
        public Text levelText;
        public Image expSlider;
        public Text pointText;
        private PhotosLoader photoLoader;

        void OnDestroy()
        {
            if (photoLoader != null)
            {
                photoLoader.Destroy();
                photoLoader = null;
            }
        }

        /// <summary>
        /// 显示当前玩家相关信息
        /// </summary>
        void Start()
        {
            SetUserInfo();
        }

        void SetUserInfo()
        {
            nameText.text = Account.AccountManager.Instance.UserNickname;
            if (Account.AccountManager.Instance.HasLogined)
            {
                if (photoLoader == null)
                {
                    photoLoader = new PhotosLoader();
                }
                photoLoader.LoadAndSetPhoto(photo, Account.AccountManager.Instance.HeadImgUrl, Account.AccountManager.Instance.OpenId, true);
                levelText.text = Account.AccountManager.Instance.Level.ToString();

                int levelExp = Formula.LevelToExp(Account.AccountManager.Instance.Level);
                // needExp is a float so the division below gives a fraction instead of an integer
                // result.
                float needExp = Formula.NeedExpToUpgrade(Account.AccountManager.Instance.Level + 1);
                float currExp = Account.AccountManager.Instance.EXP - levelExp;
                // The bar shows progress within the current level. At level 3 with 200 experience,
                // the level starts at 150 and the step to level 4 is 150, so the fill is 50/150,
                // about 0.33.
                expSlider.fillAmount = currExp / needExp;

                pointText.text = Account.AccountManager.Instance.Point + string.Empty;
            }
            else
            {
                levelText.text = "0";
                expSlider.fillAmount = 0;
                pointText.text = "0";
            }
        }

        public void OnHeadCli()
        {
            DialogConfirm.Show(Resources.Load("Prefabs/UI/DialogConfirm"), "是否要退出当前账号?", ConfimExitAccount);
        }

        void ConfimExitAccount()
        {
            Account.AccountManager.Instance.Logout();
            SceneManager.Instance.LoadScene(SceneManager.SceneEnum.Entry);
            // Reset after logout so the next lobby visit treats the notice as not yet shown.
            SceneLobby.noticeIsShowed = false;
        }
    }
}
