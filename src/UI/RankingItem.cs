/*
 * Fills one leaderboard row: ranks 1 to 3 show a medal sprite, higher ranks show the number as
 * text, and a rank of zero or less hides the row. The photo loads through the panel's shared
 * PhotosLoader, created here on first use, with openId passed as the photo name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class RankingItem : MonoBehaviour
	{
		public BText numBText;
		public Image num;
		public Image photo;
		public Text nameText;
		public Text valueText;

		public Sprite one;
		public Sprite two;
		public Sprite three;

		internal RectTransform rectTransform;

		internal void SetContent(PanelRanking panelRanking, int n, string photoUrl, string nickname, string value, string openId)
		{
			if (n <= 0)
			{
				if (gameObject.activeInHierarchy)
				{
					gameObject.SetActive(false);
				}
				return;
			}

			if (!gameObject.activeInHierarchy)
			{
				gameObject.SetActive(true);
			}

			if (n <= 3)
			{
				numBText.gameObject.SetActive(false);
				num.gameObject.SetActive(true);
				if (n == 1)
				{
					num.sprite = one;
				}
				else if (n == 2)
				{
					num.sprite = two;
				}
				else if (n == 3)
				{
					num.sprite = three;
				}
			}
			else
			{
				numBText.gameObject.SetActive(true);
				numBText.text = n + string.Empty;
				num.gameObject.SetActive(false);
			}

			if (panelRanking.photoLoader == null)
			{
				panelRanking.photoLoader = new PhotosLoader();
			}
			panelRanking.photoLoader.LoadAndSetPhoto(photo, photoUrl, openId, true);

			nameText.text = nickname;
			valueText.text = value;
		}
	}
}
