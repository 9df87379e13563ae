/*
 * A card handbook with player, skill and scene tabs, each a scroll view whose first card acts as
 * the template. Showing a tab swaps the button sprites, disables the active tab's button and shows
 * only its view. The first visit builds that tab's cards from every sprite in a Resources folder.
 * Cards call ShowHandBookBig with their sprite path, which checks activation and opens an enlarged
 * view; the previous and next methods page by treating sprite names as integers. Close dismisses
 * the enlarged view first, then the whole panel.
 */
using Activate;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{

    public class PanelHandBook : MonoBehaviour
    {
        /// <summary>
        /// The order is fixed as player, skill, scene, matching the prefabs array and the indices
        /// used by the Show methods.
        /// </summary>
        public GameObject[] views = new GameObject[3];

        public Image btnSkill;
        public Image btnScene;
        public Image btnPlayer;

        /// <summary>
        /// Suffix 0 is a tab's idle sprite and suffix 1 its selected sprite.
        /// </summary>
        public Sprite skill0;
        public Sprite skill1;

        public Sprite scene0;
        public Sprite scene1;

        public Sprite player0;
        public Sprite player1;

        public GameObject photoshowPanel;

        public Material grayMaterial;

        PanelHandBookItem[] playerItems;
        PanelHandBookItem[] skillItems;
        PanelHandBookItem[] sceneItems;

        PanelHandBookItem[] prefabs = new PanelHandBookItem[3];

        Button btnSkillButton;
        Button btnSceneButton;
        Button btnPlayerButton;

        Image bigImage;
        string currBigImagePath;

        void Awake()
        {
            for (int i = 0; i < 3; i++)
            {
                // Finds each view's template card by child path; the views stay hidden until a tab
                // is chosen in Start.
                prefabs[i] = views[i].transform.FindChild("Viewport/Content/Image").GetComponent<PanelHandBookItem>();
                views[i].SetActive(false);
            }
            btnSkillButton = btnSkill.GetComponent<Button>();
            btnSceneButton = btnScene.GetComponent<Button>();
            btnPlayerButton = btnPlayer.GetComponent<Button>();

            bigImage = photoshowPanel.transform.FindChild("Image").GetComponent<Image>();
            bigImage.transform.localScale = Vector3.one;
            // The enlarged image is fixed at 900 by 900 whatever the sprite's size.
            bigImage.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 900);
        }

        void Start()
        {
            photoshowPanel.SetActive(false);
            // The player tab opens by default.
            ShowPlayerHandBook();
        }

        public void ShowPlayerHandBook()
        {
            btnSkill.sprite = skill0;
            btnScene.sprite = scene0;
            btnPlayer.sprite = player1;

            btnSkillButton.enabled = true;
            btnSceneButton.enabled = true;
            btnPlayerButton.enabled = false;
            for (int i = 0; i < 3; i++)
            {
                views[i].SetActive(i == 0);
            }
            // Cards are built only on the first visit to a tab; later visits only switch which
            // view is shown.
            if (playerItems == null)
            {
                CreateItems(ref playerItems, "UI/HandBook/Player", prefabs[0],true);
            }
        }

        public void ShowSkillHandBook()
        {
            btnSkill.sprite = skill1;
            btnScene.sprite = scene0;
            btnPlayer.sprite = player0;

            btnSkillButton.enabled = false;
            btnSceneButton.enabled = true;
            btnPlayerButton.enabled = true;
            for (int i = 0; i < 3; i++)
            {
                views[i].SetActive(i == 1);
            }
            if (skillItems == null)
            {
                CreateItems(ref skillItems, "UI/HandBook/Skill", prefabs[1],true);
            }
        }

        public void ShowSceneHandBook()
        {
            btnSkill.sprite = skill0;
            btnScene.sprite = scene1;
            btnPlayer.sprite = player0;

            btnSkillButton.enabled = true;
            btnSceneButton.enabled = false;
            btnPlayerButton.enabled = true;
            for (int i = 0; i < 3; i++)
            {
                views[i].SetActive(i == 2);
            }
            if (sceneItems == null)
            {
                // Scene cards skip the activation check, so they are never greyed in the grid.
                CreateItems(ref sceneItems, "UI/HandBook/Scene", prefabs[2],false);
            }
        }

        void CreateItems(ref PanelHandBookItem[] items, string uiPath, PanelHandBookItem prefab, bool checkActive)
        {
            // LoadAll order sets the card order. With no sprites, no clones are made and the
            // holder height becomes 0.
            Sprite[] sprites = Resources.LoadAll<Sprite>(uiPath);
            int spriteCount = sprites.Length;
            items = new PanelHandBookItem[spriteCount];
            for (int i = 0; i < spriteCount; i++)
            {
                if (i == 0)
                {
                    items[i] = prefab;
                }
                else
                {
                    items[i] = Instantiate(prefab.gameObject).GetComponent<PanelHandBookItem>();
                    items[i].transform.SetParent(prefab.transform.parent, false);
                    items[i].transform.localScale = prefab.transform.localScale;
                }
                items[i].name = sprites[i].name;
                items[i].GetComponent<Image>().sprite = sprites[i];
                items[i].panelHandBook = this;
                // A sprite named "3" in "UI/HandBook/Skill" gives the path "UI/HandBook/Skill/3",
                // which Resources.Load later resolves back to the same sprite.
                items[i].spritePath = uiPath + "/" + sprites[i].name;
                if (checkActive)
                {
                    CheckActived(items[i], sprites[i].name);
                }
            }
            //根据卡片数量调整下父容器的高度
            RectTransform itemsHolder = prefab.transform.parent as RectTransform;
            Vector2 size = itemsHolder.sizeDelta;
            // Cards are laid out three per row at 350 units per row, so 7 cards need 3 rows and a
            // height of 1050.
            int rowCount = Mathf.CeilToInt(spriteCount / 3.0f);
            size.y = 350 * rowCount;
            itemsHolder.sizeDelta = size;
        }

        /// <summary>
        /// 检查卡片激活状态
        /// </summary>
        void CheckActived(PanelHandBookItem item,string cardId)
        {
            // The card id is the sprite name. Inactive cards get the grey material; active ones go
            // back to the default UI material through null.
            if (!ActivateManager.Instance.IsActived(cardId))
            {
                item.GetComponent<Image>().material = grayMaterial;
            }
            else
            {
                item.GetComponent<Image>().material = null;
            }
        }

        /// <summary>
        /// 打开手册卡片大图查看
        /// </summary>
        internal void ShowHandBookBig(string path,bool canShowDialog)
        {
            string[] pathItems = path.Split('/');
            // The last path segment is the card id checked for activation.
            string spriteName = pathItems[pathItems.Length - 1];
            bool actived = ActivateManager.Instance.IsActived(spriteName);

            // 场景卡不涉及激活，直接可以查看大图
            if (path.Contains("Scene"))
            {
                actived = true;
            }
            
            // Clicks from the grid stop on inactive cards with an alert. Paging passes false, so
            // inactive cards are shown greyed instead.
            if (canShowDialog && !actived)
            {
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "该卡片未激活\n请到激活系统激活该卡片！");
                return;
            }
            var sprite = Resources.Load<Sprite>(path);
            // A missing sprite, such as paging past the last card, leaves the current enlarged
            // image as it is.
            if (sprite)
            {
                bigImage.sprite = sprite;
                bigImage.material = actived ? null : grayMaterial;
                currBigImagePath = path;
                // The image starts at half size and springs to full size over 0.2 seconds.
                BTween.Scale(bigImage.transform, Vector3.one * 0.5f);
                photoshowPanel.SetActive(true);
                BTween.Scale(bigImage.transform, Vector3.one, 0.2f, BTween.EaseType.BackEaseOut);
            }
        }

        /// <summary>
        /// 上一张大图
        /// </summary>
        public void PreviousBigImage()
        {
            string spriteName = bigImage.sprite.name;
            // Paging needs sprite names that parse as integers; any other name makes int.Parse
            // throw.
            int index = int.Parse(spriteName);
            string prevName = (index - 1).ToString();

            //替换最后一组文字
            string prevPath = currBigImagePath.Replace(bigImage.sprite.name, prevName);

            ShowHandBookBig(prevPath,false);
        }

        /// <summary>
        /// 下一张大图
        /// </summary>
        public void NextBigImage()
        {
            string spriteName = bigImage.sprite.name;
            int index = int.Parse(spriteName);
            string nextName = (index + 1).ToString();

            //替换最后一组文字
            string nextPath = currBigImagePath.Replace(bigImage.sprite.name, nextName);

            ShowHandBookBig(nextPath,false);
        }

        public void Close()
        {
            /// 如果关闭的是大图查看界面，则只是关闭卡片预览窗口
            /// 否则关闭手册界面
            if (photoshowPanel.activeSelf)
            {
                photoshowPanel.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
