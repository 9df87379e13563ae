/*
 * Shows three leaderboards, by level, wins and points, switched by tabs. Each tab asks
 * AccountManager to fetch its ranking; on success the callback redraws the list and marks its own
 * tab as selected and disabled. ShowRanking reads the JSON that AccountManager stored, lays out
 * pooled RankingItem rows in the content rect, and fills the fixed itemMySelf row with the
 * player's own rank and value. All rows share one PhotosLoader that RankingItem creates on first
 * use and OnDestroy releases.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Account;
using LitJson;
using System;

namespace UI
{
	public class PanelRanking : MonoBehaviour
	{
		public RankingItem itemMySelf;
		public RectTransform content;
		/// <summary>
		/// Rows created by ShowRanking are reused across tab switches; rows beyond the current list
		/// are hidden, never destroyed.
		/// </summary>
		List<RankingItem> itemPool = new List<RankingItem>();
		/// <summary>
		/// Row pitch in content units; the content height is this times the row count.
		/// </summary>
		float itemHeight = 152f;

		public Text valueText;
		public Image btnLevel;
		public Image btnWinning;
		public Image btnPoint;
		public Sprite level0;
		public Sprite level1;
		public Sprite winning0;
		public Sprite winning1;
		public Sprite point0;
		public Sprite point1;

		Button btnLevelButton;
		Button btnWinningButton;
		Button btnPointButton;

		internal PhotosLoader photoLoader;

		void OnDestroy()
		{
			if (photoLoader != null)
			{
				photoLoader.Destroy();
				photoLoader = null;
			}
		}

		void Awake()
		{
			btnLevelButton = btnLevel.GetComponent<Button>();
			btnWinningButton = btnWinning.GetComponent<Button>();
			btnPointButton = btnPoint.GetComponent<Button>();
		}

		// Use this for initialization
		void Start()
		{
			ShowPointRanking();
		}

		public void ShowLevelRanking()
		{
			PanelWait.Show();
			// Every tab shows PanelWait, and its callback must hide it. A failed request leaves the
			// shown tab as it was.
			AccountManager.Instance.GetLevelRanking(ChangeLevelRanking);
		}

		void ChangeLevelRanking(bool success)
		{
			PanelWait.Hide();
			if (!success)
			{
				return;
			}

			ShowRanking(1);

			btnLevel.sprite = level1;
			btnWinning.sprite = winning0;
			btnPoint.sprite = point0;

			// The selected tab's button is disabled, so tapping it does not request the ranking
			// already shown.
			btnLevelButton.enabled = false;
			btnWinningButton.enabled = true;
			btnPointButton.enabled = true;
		}

		public void ShowWinningRanking()
		{
			PanelWait.Show();
			AccountManager.Instance.GetWinningRanking(ChangeWinningRanking);
		}

		void ChangeWinningRanking(bool success)
		{
			PanelWait.Hide();
			if (!success)
			{
				return;
			}

			ShowRanking(2);

			btnLevel.sprite = level0;
			btnWinning.sprite = winning1;
			btnPoint.sprite = point0;

			btnLevelButton.enabled = true;
			btnWinningButton.enabled = false;
			btnPointButton.enabled = true;
		}

		public void ShowPointRanking()
		{
			PanelWait.Show();
			AccountManager.Instance.GetPointRanking(ChangePointRanking);
		}

		void ChangePointRanking(bool success)
		{
			PanelWait.Hide();
			if (!success)
			{
				return;
			}

			ShowRanking(3);

			btnLevel.sprite = level0;
			btnWinning.sprite = winning0;
			btnPoint.sprite = point1;

			btnLevelButton.enabled = true;
			btnWinningButton.enabled = true;
			btnPointButton.enabled = false;
		}

		/// <summary>
		/// type 1 is level, 2 is wins and 3 is points; any other value leaves the list empty and
		/// myRanking at 0, which hides the itemMySelf row.
		/// </summary>
		void ShowRanking(int type)
		{
			JsonData rankingResult = null;
			int rankingCount = 0;
			if (type == 1)
			{
				valueText.text = "等级";
				rankingResult = AccountManager.Instance.levelRankingJson["Rankings"];
				rankingCount = rankingResult.Count;
			}
			else if (type == 2)
			{
				valueText.text = "胜场";
				rankingResult = AccountManager.Instance.winningRankingJson["Rankings"];
				rankingCount = rankingResult.Count;
			}
			else if (type == 3)
			{
				valueText.text = "积分";
				rankingResult = AccountManager.Instance.pointRankingJson["Rankings"];
				rankingCount = rankingResult.Count;
			}

			int itemCount = itemPool.Count;

			content.sizeDelta = new Vector2(0, itemHeight * rankingCount);
			// Rows are laid out around the content's middle: with 3 rows the height is 456, the
			// first row sits at y 152 and the third at -152.
			float beginY = content.sizeDelta.y * 0.5f - itemHeight * 0.5f;
			// The scroll position resets to zero on every redraw.
			content.anchoredPosition = new Vector2(0, 0);
			for (int i = 0; i < rankingCount; i++)
			{
				RankingItem rankingItem = null;
				if (i < itemCount)
				{
					rankingItem = itemPool[i];
				}
				else
				{
					// New rows clone the player's own row and share its layout; their
					// RectTransform is cached for positioning.
					rankingItem = Instantiate(itemMySelf.gameObject).GetComponent<RankingItem>();
					rankingItem.rectTransform = rankingItem.GetComponent<RectTransform>();
					itemPool.Add(rankingItem);
				}

				rankingItem.gameObject.SetActive(true);
				rankingItem.transform.SetParent(content, false);
				rankingItem.rectTransform.anchoredPosition = new Vector2(-30, beginY - i * itemHeight);

				JsonData data = rankingResult[i];
				string val = string.Empty;
				if (type == 1)
				{
					val = "Lv." + data["level"].ToString();
				}
				else if (type == 2)
				{
					val = data["winning"].ToString() + " 场";
				}
				else if (type == 3)
				{
					val = data["point"].ToString();
				}

				// Rank is list position plus one, so the server's order sets the numbering.
				rankingItem.SetContent(this, i + 1, data["headimgurl"].ToString(), data["nickname"].ToString(), val, data["openid"].ToString());
			}

			if (itemCount > rankingCount)
			{
				for (int i = 0; i < itemCount; ++i)
				{
					if (i >= rankingCount)
					{
						itemPool[i].gameObject.SetActive(false);
					}
				}
			}

			int myRanking = 0;
			string value = string.Empty;
			if (type == 1)
			{
				// The server's myRanking stands when the player is not in the list; the value text
				// comes from the account, not the list.
				myRanking = int.Parse(AccountManager.Instance.levelRankingJson["myRanking"].ToString());
				value = "Lv." + AccountManager.Instance.Level;
			}
			else if (type == 2)
			{
				myRanking = int.Parse(AccountManager.Instance.winningRankingJson["myRanking"].ToString());
				value = AccountManager.Instance.Winning + " 场";
			}
			else if (type == 3)
			{
				myRanking = int.Parse(AccountManager.Instance.pointRankingJson["myRanking"].ToString());
				value = AccountManager.Instance.Point + string.Empty;
			}

			// If the player's openid matches a listed row, that row's position overrides the
			// server's myRanking. A later match wins over an earlier one.
			int myIndex = 0;
			for (int i = 0; i < rankingCount; i++)
			{
				JsonData data = rankingResult[i];
				if (AccountManager.Instance.OpenId.Equals(data["openid"].ToString()))
				{
					myIndex = i + 1;
				}
			}
			if (myIndex > 0)
			{
				myRanking = myIndex;
			}
			// A rank of 0 or less makes RankingItem hide this row.
			itemMySelf.SetContent(this, myRanking, AccountManager.Instance.HeadImgUrl, AccountManager.Instance.UserNickname, value, AccountManager.Instance.OpenId);
		}

		public void Close()
		{
			Destroy(gameObject);
		}
	}
}
