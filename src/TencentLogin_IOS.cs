/*
 * Performs the same QQ and WeChat login as the Android class, on iOS, calling natively linked
 * functions instead of an activity. The reply arrives at the method named alongside this
 * GameObject's name. Replies 1, 2 and 4 mean failure, and anything else is parsed as JSON whose
 * keys differ from the Android ones, such as openid, figureurl_2 and login_type. One stored
 * callback serves both logins.
 */
using System;
using UnityEngine;
using Account;
using LitJson;
using System.Runtime.InteropServices;
public class TencentLogin_IOS : MonoBehaviour
{
	public TencentLogin_IOS(){}
	#region dll
	/// <summary>
	/// __Internal binds these declarations to functions linked into the iOS app binary.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void _configurateAppid(string wxAppid,string wxSecret,string qqAppid,string qqSecret);
	[DllImport("__Internal")]
	private static extern void _loginViaWX(string gameObject,string method);
	[DllImport("__Internal")]
	private static extern void _loginViaQQ(string gameObject,string method);
	[DllImport("__Internal")]
	private static extern void _logoutQQ(string gameObject,string method);
	#endregion
	static TencentLogin_IOS instance;
	
	internal static TencentLogin_IOS Instance
	{
		get {
			if (!instance) {
				GameObject go = new GameObject ("TencentLogin");
				DontDestroyOnLoad (go);
				instance = go.AddComponent<TencentLogin_IOS> ();
			}
			return instance;
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	AccountManager.GetUserInfoDelegate GetUserInfoCallback;
	internal void GetUserInfoFromQQ(AccountManager.GetUserInfoDelegate Callback)
	{
		this.GetUserInfoCallback = Callback;
		_loginViaQQ(gameObject.name, "GetUserInfoFromQQCallback");
	}
	
	void GetUserInfoFromQQCallback(string msg)
	{
		if (GetUserInfoCallback != null) {
			// Failure reports false with five empty strings and skips parsing.
			if ("1".Equals(msg) || "2".Equals(msg) || "4".Equals(msg)) {
				GetUserInfoCallback (false, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			} else {
				JsonData json = JsonDb.Parse (msg);
				for (int i = 0; i < json.Count; i++) {
					Debug.Log(json[i]);
				}
				string gender = json["gender"].Equals("男") ? "M" : "F";
				
				GetUserInfoCallback(true, json["openid"].ToString(), json["nickname"].ToString (), gender, json["figureurl_2"].ToString(), json["login_type"].ToString());
			}
		}
	}
	
	internal void LogoutQQ()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			// Runs only on an iPhone player. The reply target TestMMMMM has an empty body, so any
			// logout reply is ignored.
			_logoutQQ(gameObject.name,"TestMMMMM");
		}
	}
	void TestMMMMM(){
	}
	internal void GetUserInfoFromWeiXin(AccountManager.GetUserInfoDelegate Callback)
	{
		this.GetUserInfoCallback = Callback;
		_loginViaWX(gameObject.name, "GetUserInfoFromWeiXinCallback");
	}
	
	void GetUserInfoFromWeiXinCallback(string msg)
	{
		if (GetUserInfoCallback != null) {
			if ("1".Equals(msg) || "2".Equals(msg) || "4".Equals(msg)) {
				GetUserInfoCallback (false, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			} else {
				JsonData json = JsonDb.Parse (msg);
				for (int i = 0; i < json.Count; i++) {
					Debug.Log (json[i]);
				}
				// WeChat supplies gender as sex, with 1 mapped to M and anything else to F.
				string gender = json["sex"].Equals("1") ? "M" : "F";
				
				GetUserInfoCallback(true, json["openid"].ToString(), json["nickname"].ToString (), gender, json["headimgurl"].ToString(), json["login_type"].ToString());
			}
		}
	}
	
	internal void LogoutWeiXin()
	{
		
	}
}
