/*
 * The lobby's bottom bar. Its button handlers open the handbook, app list and ranking panels under
 * the same parent, load the room or activation scenes, or open the shop in the browser. Ranking is
 * only for logged-in users: it requests the level ranking from AccountManager and shows the wait
 * panel. The callback then hides the panel and either opens the ranking panel or shows a network
 * error.
 */
using Scene;
using UnityEngine;

namespace UI
{
    public class PanelLobbyBottom : MonoBehaviour
    {
        void Start()
        {

        }

        /// <summary>
        /// 打开手册界面
        /// </summary>
        public void GotoHandbook()
        {
            GameObject handbook = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/PanelHandBook"));
            // Passing false keeps the prefab's local layout instead of its world position, so the
            // panel fits the parent canvas.
            handbook.transform.SetParent(transform.parent, false);
        }

        /// <summary>
        /// 打开排行榜界面
        /// </summary>
        public void GotoRankingList()
        {
            OpenPanelRanking();
        }

        /// <summary>
        /// 进入抽奖的流程
        /// </summary>
        public void GotoLotteryDraw()
        {
            // The lottery button loads the same room scene as the MR entry in PanelLobbyMain.
            SceneManager.Instance.LoadScene(SceneManager.SceneEnum.Room);
        }

        /// <summary>
        /// 进入APP商店列表
        /// </summary>
        public void GotoAPPList()
        {
            GameObject appObj = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/AppStorePanel"));
            appObj.transform.SetParent(transform.parent, false);
        }

        /// <summary>
        /// 进入APP官方商店
        /// </summary>
        public void GotoAPPStore()
        {
            Application.OpenURL("https://store.example/shop/view_shop.htm");
        }

        /// <summary>
        /// 进入卡片激活系统
        /// </summary>
        public void GotoActivate()
        {
            SceneManager.Instance.LoadScene(SceneManager.SceneEnum.Activate);
        }

        /// <summary>
        /// 打开排名榜
        /// </summary>
        void OpenPanelRanking()
        {
            // Guests get an alert and no request is sent.
            if (!Account.AccountManager.Instance.HasLogined)
            {
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "游客无法参与排行!");
                return;
            }
            Account.AccountManager.Instance.GetLevelRanking(GetLevelRankingCallback);
            PanelWait.Show();
        }

        void GetLevelRankingCallback(bool success)
        {
            PanelWait.Hide();
            if (success)
            {
                GameObject panelRanking = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/PanelRanking"));
                panelRanking.transform.SetParent(transform.parent, false);
            }
            else
            {
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "网络错误", "无法读取排行榜!");
            }
        }

    }
}
