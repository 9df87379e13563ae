/*
 * Runs a single draw. A tap checks the remaining draws and requests a prize. When the reply comes,
 * it lowers the shown count and plays a hand-tap and card-flip animation. The reply waits in
 * resultType and result until AnimEnd calls ShowResult, which shows the result dialog and re-reads
 * user info so the count matches the account. Play, HandEnd, BackAnim and AnimEnd chain through
 * tween completion callbacks, and Update spins the card while playingAnim is set.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Fancy;
using Http = Net.HttpService;

public class PrizeDrawCard : MonoBehaviour
{
	public Sprite cardFront;
	public Sprite cardBack;
	public ParticleSystem quan;
	public UnityEngine.UI.Image currCard;
	public Transform hand;
	public AudioClip _overturn_sound;

	/// <summary>
	/// Start and end point of the hand's swoop; it tweens from here to the origin and back.
	/// </summary>
	Vector3 handBeginPos = new Vector3(300, 150, 0);
	Transform trans;
	Transform cardTrans;
	bool playingAnim;

	Http.ResultType resultType;
	string result;

	void Awake()
	{
		trans = transform;
		cardTrans = currCard.transform;
	}

	void Start()
	{
		Init();
	}

	/// <summary>
	/// Puts the card back on its front face, unrotated at unit scale, and hides the hand and
	/// particle ring.
	/// </summary>
	public void Init()
	{
		quan.gameObject.SetActive(false);

		BTween.Alpha(hand, 0);
		hand.gameObject.SetActive(false);
		playingAnim = false;
		currCard.sprite = cardFront;
		cardTrans.localEulerAngles = Vector3.zero;
		cardTrans.localScale = new Vector3(1, 1, 1);
	}

	private void Play()
	{
		SoundPlayer.Play(_overturn_sound);
		hand.gameObject.SetActive(true);
		BTween.Alpha(hand, 1, 0.5f);
		BTween.Scale(hand, Vector3.one * 3);
		BTween.Move(hand, handBeginPos, false);
		// The particle burst starts 0.3 seconds into the 0.5 second hand swoop.
		Invoke("PlayParticle", 0.3f);

		BTween.Move(hand, Vector3.zero, 0.5f, false, BTween.EaseType.ExpoEaseIn);
		BTween.Scale(hand, Vector3.one, 0.5f, BTween.EaseType.ExpoEaseIn, HandEnd);
	}

	private void PlayParticle()
	{
		quan.gameObject.SetActive(true);
		quan.Play();
	}

	void HandEnd()
	{
		BTween.Alpha(hand, 0, 0.5f);
		BTween.Scale(hand, Vector3.one * 3, 0.5f);
		BTween.Move(hand, handBeginPos, 0.5f, false, BTween.EaseType.Linear);
		// Card spinning starts as the hand lands and stops when AnimEnd calls Init.
		playingAnim = true;
		BTween.Scale(trans, Vector3.one * 2, 0.5f, BackAnim);
	}

	void BackAnim()
	{
		BTween.Scale(trans, Vector3.one * 0.7f, 0.5f, AnimEnd);
	}

	void AnimEnd()
	{
		hand.gameObject.SetActive(false);
		quan.gameObject.SetActive(false);
		Init();
		ShowResult();
	}

	void Update()
	{
		if (playingAnim)
		{
			Vector3 rot = cardTrans.localEulerAngles;
			// 1000 degrees per second: at 60 frames per second each frame adds about 16.7 degrees.
			rot.y += Time.deltaTime * 1000;
			cardTrans.localEulerAngles = rot;
			// Between 103 and 283 degrees the card faces away, so the back sprite is shown,
			// mirrored on x.
			if (cardTrans.localEulerAngles.y > 103 && cardTrans.localEulerAngles.y < 283)
			{
				currCard.sprite = cardBack;
				cardTrans.localScale = new Vector3(-1, 1, 1);
			}
			else
			{
				currCard.sprite = cardFront;
				cardTrans.localScale = new Vector3(1, 1, 1);
			}
		}
	}

	public void DoPrizeDraw()
	{
		// The hand is shown from Play until AnimEnd: a tap meanwhile would overwrite the stored result.
		if (hand.gameObject.activeSelf)
		{
			return;
		}

		PanelPrizeDraw.instance.ShowGuideHand(false);

		if (Account.AccountManager.Instance.LuckyDraw <= 0)
		{
			DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "您的抽奖机会已用完!");
			return;
		}

		Dictionary<string, string> headers = new Dictionary<string, string> {
			{ "Authorization", "Bearer " + PanelPrizeDraw.Token }
		};

		PanelWait.Show();
		Http.Get("http://www.prize-server.example:8028//api/prizes"
			, headers, DoPrizeDrawCallback);
	}

	void DoPrizeDrawCallback(Http.ResultType resultType, string result)
	{
		this.resultType = resultType;
		this.result = result;

		// The shown count drops by one, but not below zero, as soon as any reply arrives, failed
		// or not; GetUserInfoCallback2 later sets it from the account.
		int times = int.Parse(PanelPrizeDraw.instance.prizeTimes.text);
		if (times > 0)
		{
			times--;
		}
		PanelPrizeDraw.instance.prizeTimes.text = times.ToString();

		PanelWait.Hide();

		Play();

		Debug.Log("DoPrizeDrawCallback:" + result);
	}

	void ShowResult()
	{
		PanelWait.Hide();

		DialogPrizeDrawResult dialog = Instantiate(Resources.Load<GameObject>("Prefabs/UI/DialogPrizeDrawResult")).GetComponent<DialogPrizeDrawResult>();
		dialog.transform.SetParent(PanelPrizeDraw.instance.transform.parent, false);

		// A failed request, or a success reply whose uuid is empty, falls through to the no-prize
		// dialog.
		if (this.resultType == Http.ResultType.Success)
		{
			JsonData jo = JsonDb.Parse(result);

			string prizeId = (string)jo["uuid"];
			string prizeName = (string)jo["gift_name"];
			
			if (!string.IsNullOrEmpty(prizeId))
			{
				string photoUrl = "http://www.prize-server.example:8028//" + (string)jo["pic"];
				dialog.SetContent(true, photoUrl, prizeName, prizeId);

				//需要重新拉取用户信息
				Account.AccountManager.Instance.GetUserInfoFromFancyServer(GetUserInfoCallback2);
				return;
			}
		}

		dialog.SetContent(false, string.Empty, string.Empty, string.Empty);

		//需要重新拉取用户信息
		Account.AccountManager.Instance.GetUserInfoFromFancyServer(GetUserInfoCallback2);
	}

	void GetUserInfoCallback2(bool success)
	{
		PanelPrizeDraw.instance.prizeTimes.text = Account.AccountManager.Instance.LuckyDraw.ToString();
	}
}
