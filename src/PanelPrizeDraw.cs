/*
 * Runs the prize-draw panel. On Start it shows the account's draw count, fetches the prize list
 * and lays out one PrizeItem per prize. Scanning a QR code hides the main canvas, shows a scanner
 * canvas, and RSA-encrypts and posts the code; errcode 0 then re-reads user info to refresh the
 * count. The static instance and Token are shared with PrizeDrawCard. canListenScan lets one scan
 * result through until a new scan session or ResetScanCamera sets it again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Account;
using System;
using Fancy;
using Http = Net.HttpService;

public class PanelPrizeDraw : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before any panel wakes and after one is
	/// destroyed; PrizeDrawCard reaches the count text and guide hand through it.
	/// </summary>
	public static PanelPrizeDraw instance;
	public BText prizeTimes;
	public PrizeItem itemPrefab;

	public AudioClip scanSound;

	public PrizeDrawCard prizeDrawCard;
	public GameObject guideHand;

	PhotosLoader mPhotosLoader;
	PrizeItem[] items;

	Canvas mainCanvas;
	CanvasScan mCanvasScan;
	/// <summary>
	/// Gate for ScanedCallback: true while scanning and cleared by the first code, so repeated
	/// scanner callbacks for one code send one request.
	/// </summary>
	bool canListenScan = false;

	/// <summary>
	/// Fallback bearer token. ReadPrizeListFromServer overwrites it with the account token when one
	/// exists, log out clears it, and PrizeDrawCard reads it for its own requests.
	/// </summary>
	public static string Token = "YOUR_JWT_TOKEN";

	bool hasClickCard = false;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
		mPhotosLoader.Destroy();
		// The scanner canvas is a root object of its own and goes with the panel.
		if (mCanvasScan)
		{
			Destroy(mCanvasScan.gameObject);
		}
	}

	void Start()
	{
		// The template stays hidden until CreateItems reuses it as the first item; with an empty
		// prize list it stays hidden.
		itemPrefab.gameObject.SetActive(false);

		prizeTimes.text = AccountManager.Instance.LuckyDraw.ToString();
		ShowGuideHand(AccountManager.Instance.LuckyDraw > 0);

		mPhotosLoader = new PhotosLoader();

		ReadPrizeListFromServer();
	}

	public void ShowGuideHand(bool show)
	{
		guideHand.SetActive(show);
	}

	void ReadPrizeListFromServer()
	{
		// An account token replaces the static fallback and is stored, so later PrizeDrawCard
		// requests send it too.
		if (!string.IsNullOrEmpty(AccountManager.Instance.Token))
		{
			Token = AccountManager.Instance.Token;
		}

		Debug.Log("token:" + (string.IsNullOrEmpty(Token) ? "<empty>" : "<hidden>"));

		Dictionary<string, string> headers = new Dictionary<string, string> {
			{ "Authorization", "Bearer " + Token }
		};

		PanelWait.Show();

		Http.Get("http://www.prize-server.example:8028//api/prizes/get_all_gifts"
			, headers, ReadPrizeListCallback);
	}

	void ReadPrizeListCallback(Http.ResultType resultType, string result)
	{
		PanelWait.Hide();

		Debug.Log("ReadPrizeListCallback:" + result);

		switch (resultType)
		{
			case Http.ResultType.NoNetwork:
				DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "网络连接失败!");
				break;

			case Http.ResultType.LoadFailed:
				DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "服务器错误!");
				break;

			case Http.ResultType.Success:
				try
				{
					// Any parse or field error inside CreateItems lands in the catch below and
					// shows the JSON error dialog; items built before the error stay.
					JsonData json = JsonDb.Parse(result);
					CreateItems(json);
				}
				catch
				{
					DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "Json解析错误!");
				}
				break;
		}
	}

	void CreateItems(JsonData prizes)
	{
		if (items == null)
		{
			int itemCount = prizes.Count;
			items = new PrizeItem[itemCount];
			for (int i = 0; i < itemCount; ++i)
			{
				if (i == 0)
				{
					// The scene's template object becomes item 0; the others are clones placed
					// under the same parent with its scale.
					items[i] = itemPrefab;
				}
				else
				{
					items[i] = Instantiate(itemPrefab.gameObject).GetComponent<PrizeItem>();
					items[i].transform.SetParent(itemPrefab.transform.parent, false);
					items[i].transform.localScale = itemPrefab.transform.localScale;
				}

				items[i].gameObject.SetActive(true);
				items[i].name = "item_" + i;

				// The pic field is a path appended to the server root; PrizeItem takes the text
				// after the last slash as the photo name.
				string imageUrl = "http://www.prize-server.example:8028//" + prizes[i]["pic"];
				string prizeName = (string)prizes[i]["name"];

				items[i].SetContent(mPhotosLoader, imageUrl, prizeName);
			}

			RectTransform content = itemPrefab.transform.parent as RectTransform;
			Vector2 size = content.sizeDelta;
			// Two items per row, each row 215 units tall: 5 prizes give CeilToInt(2.5) = 3 rows
			// and a content height of 645.
			int row = Mathf.CeilToInt(itemCount / 2f);
			size.y = row * 215;
			content.sizeDelta = size;
		}

	}

	public void ReadRule()
	{
		GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/UI/DialogPrizeDrawRule"));
		go.transform.SetParent(transform.parent, false);
	}

	public void PrizeDrawRecord()
	{
		GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/UI/DialogPrizeRecord"));
		go.transform.SetParent(transform.parent, false);
	}

	public void GetPrize()
	{
		GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/UI/DialogInputPrizeCode"));
		go.transform.SetParent(transform.parent, false);
	}

	/// <summary>
	/// The main canvas stays hidden while scanning; CloseCanvasScan or a successful
	/// GetUserInfoCallback turns it back on.
	/// </summary>
	public void GetPrizeTimesScan()
	{
		if (!mainCanvas)
		{
			mainCanvas = transform.parent.GetComponent<Canvas>();
		}
		mainCanvas.enabled = false;

		if (!mCanvasScan)
		{
			mCanvasScan = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/CanvasScan")).GetComponent<CanvasScan>();
			mCanvasScan.OnBtnBackClick = CloseCanvasScan;
		}
		else
		{
			mCanvasScan.gameObject.SetActive(true);
		}

		mCanvasScan.cameraQRCodeScanner.RegisterScanedCallback(ScanedCallback);
		mCanvasScan.cameraQRCodeScanner.StartScanning();

		canListenScan = true;
	}

	void CloseCanvasScan()
	{
		mCanvasScan.gameObject.SetActive(false);
		mainCanvas.enabled = true;
	}

	void ScanedCallback(string code)
	{
		if (canListenScan)
		{
			// Cleared before anything else so further codes from the same scan are ignored;
			// ResetScanCamera sets it again after a failure dialog.
			canListenScan = false;

			SoundPlayer.Play(scanSound);

			mCanvasScan.cameraQRCodeScanner.StopScanning();
			ReadPrizeTimes(code);
		}
	}

	void ReadPrizeTimes(string code)
	{
		string token = AccountManager.Instance.Token;
		if (string.IsNullOrEmpty(token))
		{
			token = Token;
		}

		Debug.Log("token:" + (string.IsNullOrEmpty(token) ? "<empty>" : "<hidden>"));

		// The code is wrapped in a one-field JSON object, RSA-encrypted with the embedded public
		// key and sent base64 as the data form field.
		string jsonStr = "{\"code\":\"" + code + "\"}";

		Debug.Log("jsonStr:" + jsonStr);

		string publicPem = "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCjt4N3/oPqjAKcdAmOYAw3jgDW\r\n1KcwGivA1/eU9+Uuruow26jTTLW3GWTYbI6PKij88kWjEpG9tyemGggi13UsJiD0\r\noUrBx34CfYyM+5XMSEYhCvwG9HBjd0Sn8oKGTl0ZQHQYwBJdnYCrJBAnJgvIhp8Q\r\naXrgZIuS0Ltt+pvCkwIDAQAB\r\n-----END PUBLIC KEY-----";
		string encryptedJsonStr = RSA.EncryptedBase64WithPublicPem(jsonStr, publicPem);

		Dictionary<string, string> form = new Dictionary<string, string>{
			{ "data", encryptedJsonStr }
		};

		Dictionary<string, string> headers = new Dictionary<string, string> {
			{ "Authorization", "Bearer " + token }
		};

		Http.Post("http://www.prize-server.example:8028//api/users/get_draw_times", form, headers, ReadPrizeTimesCallback);
	}

	void ReadPrizeTimesCallback(Http.ResultType resultType, string result)
	{
		Debug.Log(">>>>>>>>>>>>>>>" + result);

		switch (resultType)
		{
			case Http.ResultType.NoNetwork:
				// Failure dialogs here are given ResetScanCamera, which re-arms canListenScan and
				// restarts the scanner while its canvas is still shown.
				DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "网络连接失败!", ResetScanCamera);
				break;

			case Http.ResultType.LoadFailed:
				DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "服务器错误!", ResetScanCamera);
				break;

			case Http.ResultType.Success:
				// A reply that is not JSON or lacks errcode or errmsg shows the JSON error dialog and
				// lets the user scan again.
				try
				{
					JsonData jo = JsonDb.Parse(result);
					// errcode 0 means the code was accepted; this reply carries no new draw count,
					// so the count is fetched again through the account's user info.
					int errcode = (int)jo["errcode"];
					if (errcode == 0)
					{
						//需要重新拉取用户信息
						AccountManager.Instance.GetUserInfoFromFancyServer(GetUserInfoCallback);
					}
					else
					{
						DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", (string)jo["errmsg"], ResetScanCamera);
					}
				}
				catch
				{
					DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "Json解析错误!", ResetScanCamera);
				}

				break;
		}
	}

	void GetUserInfoCallback(bool success)
	{
		// The count and guide hand are refreshed even when the user info request fails, from
		// whatever LuckyDraw then holds.
		prizeTimes.text = AccountManager.Instance.LuckyDraw.ToString();
		ShowGuideHand(AccountManager.Instance.LuckyDraw > 0);

		if (success)
		{
			// The scanner closes and the main canvas returns only on success; on failure the
			// scanner stays up for another try.
			mCanvasScan.gameObject.SetActive(false);
			mainCanvas.enabled = true;
			DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "恭喜你获得新的抽奖机会!");
		}
		else
		{
			DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "重新获取用户信息失败!", ResetScanCamera);
		}
	}

	void ResetScanCamera()
	{
		canListenScan = true;
		mCanvasScan.cameraQRCodeScanner.StartScanning();
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
