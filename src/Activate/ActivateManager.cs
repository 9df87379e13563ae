/*
 * Keeps the list of card serials activated for the account and talks to the activation server.
 * ReadActivedList fetches that list using the AccountManager token as a bearer token and replaces
 * activedList. After that, IsActived and IsMRModeActived answer from memory. GetActiveResult sends
 * a scanned code for activation. Both requests are asynchronous and report through callbacks, so
 * activation checks reflect the list as of the last successful read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LitJson;
using Fancy;
using Res;

using Http = Net.HttpService;

namespace Activate
{
	public class ActivateManager
	{
		public const string MRModeSerial = "PPK-MR";
		public const string CardTipStr = "该卡片未激活\n请到激活系统激活该卡片！";

		/// <summary>
		/// Created lazily on first access through Instance, and the constructor is private, so
		/// Instance is the only way to obtain it.
		/// </summary>
		static ActivateManager instance;
		internal static ActivateManager Instance {
			get {
				if (instance == null) {
					instance = new ActivateManager ();
				}
				return instance;
			}
		}

		private ActivateManager()
		{
		}

		/// <summary>
		/// APP  是否激活. 
		/// </summary>
		/// <value><c>true</c> if activated; otherwise, <c>false</c>.</value>
		public bool APPActivated{ get; private set; }
	
		/// <summary>
		/// A card counts as activated only when ResManager maps it to a non-empty serial that is in
		/// the last list read. Before any successful read the list is empty, so every card reads as
		/// not activated.
		/// </summary>
		public bool IsActived(string cardId)
		{
			string serial = ResManager.Instance.GetSerialByCardId(cardId);
			bool res = false;
			if (string.IsNullOrEmpty(serial)) {
				res = false;
			} else {
				res = activedList.Contains(serial);
			} 

			return res;
		}

		public bool IsMRModeActived
		{
			get {
				return activedList.Contains(MRModeSerial);
			}
		}

		/// <summary>
		/// Only the latest callback is kept. A second ReadActivedList call before the first reply
		/// arrives replaces it, and both replies then go to the newer caller.
		/// </summary>
		List<string> activedList = new List<string> ();
		SuccessDelegate ReadActivedListCallback;
		public delegate void SuccessDelegate(bool success);
		public void ReadActivedList(SuccessDelegate Callback){
			ReadActivedListCallback = Callback;
			Dictionary<string, string> headerFields = new Dictionary<string, string> ();
			headerFields.Add ("Authorization", "Bearer " + Account.AccountManager.Instance.Token);

			// The current time in round-trip format is appended as the t query parameter, so each
			// request URL differs.
			DateTime now = DateTime.Now;
			Http.Get("http://www.game-server.example:8028/api/users/get_activation_data?t="+now.ToString("O"), headerFields, ReadActivedListPostCallback);
		}
		
		void ReadActivedListPostCallback(Net.HttpService.ResultType resultType, string result)
		{			
			switch (resultType) {
			case Http.ResultType.NoNetwork:
			{
				ReadActivedListCallback (false);
				break;
			}
			case Http.ResultType.LoadFailed:
			{
				ReadActivedListCallback(false);
				break;
			}
			case Http.ResultType.Success:
			{
				Debug.Log (">>>>>>>>>>>>>>>>>>>>>> ActivedList: " + result);
				JsonData activedListData = JsonDb.Parse(result);
				// A fresh list replaces the old one, so serials dropped by the server stop
				// counting. Each array element must carry a serial field.
				activedList = new List<string> ();

				Debug.Log (">>>>>>>>>>>>>>>>>>>>>>ReadActivedList Count:" + activedListData.Count);
				for (int i = 0; i < activedListData.Count; i++) {
					Debug.Log (">>>>>>>>>>>>>>>>>>>>>>ReadActivedList:" + (string)activedListData [i] ["serial"]);
					activedList.Add ((string)activedListData [i] ["serial"]);
				}
				
				ReadActivedListCallback (true);
				break;
			}
			// Any other result type invokes no callback at all.
			default:
			{
				break;
			}
		}
		}

		/// <summary>
		/// Serializes the device and code payload and encrypts it with the embedded RSA public key.
		/// It then posts the Base64 result as the form field data, and the caller's callback
		/// receives the raw response.
		/// </summary>
		public void GetActiveResult(string qrCode, Http.HttpCallback GetActiveResultCallback)
		{
		
			//发送信息
			TestStruc stc = new TestStruc ();
			// Every platform other than Android, the editor included, reports itself as iOS.
			stc.equipment = (Application.platform == RuntimePlatform.Android) ? "android" : "iOS";
			stc.os = "1.0";
			stc.code = qrCode;

			string jsonStr = JsonDb.Parse(stc);
			Debug.Log ("jsonStr: " + jsonStr);
			var encData = RSA.EncryptedBase64WithPublicPem (jsonStr,RSA.kRSAPublicKeyPem);

			Dictionary<string, string> postTexts = new Dictionary<string, string> ();
			postTexts.Add ("data", encData);
			Dictionary<string, string> headerFields = new Dictionary<string, string> ();
			headerFields.Add ("Authorization", "Bearer " + Account.AccountManager.Instance.Token);
			Http.Post ("http://www.game-server.example:8028//api/users/activation", postTexts, headerFields, GetActiveResultCallback);
		}
		
		struct TestStruc
		{
			public string equipment;
			public string os;
			public string code;
		}
	}
}
