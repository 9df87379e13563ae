/*
 * Runs QQ and WeChat login on Android by calling methods on the current Unity activity. It turns
 * the JSON reply into an AccountManager user-info callback. Each login call names this GameObject
 * and the C# method meant to receive the reply, so the singleton lives on a persistent object
 * named TencentLogin. Both logins share one stored callback, so a later login call replaces an
 * earlier pending one.
 */
using System;
using UnityEngine;
using Account;
using LitJson;

/*
 * https://wiki.open.qq.com/wiki/culture/Unity-3_Android%E7%A7%BB%E5%8A%A8%E5%BA%94%E7%94%A8
 */
public class TencentLogin_Android : MonoBehaviour
{
	static TencentLogin_Android instance;

	internal static TencentLogin_Android Instance
	{
		get {
			if (!instance) {
				GameObject go = new GameObject ("TencentLogin");
				DontDestroyOnLoad (go);
				instance  = go.AddComponent<TencentLogin_Android> ();
			}
			return instance;
		}
	}

	AndroidJavaObject jo;
	AndroidJavaObject JO{
		get
		{
			// The activity is looked up once and cached for later calls.
			if (jo == null)
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			}
			return jo;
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
		JO.Call("loginQQ", gameObject.name, "GetUserInfoFromQQCallback");
	}

	void GetUserInfoFromQQCallback(string msg)
	{
		if (GetUserInfoCallback != null) {
			// A cancel or error reply reports failure with five empty strings and skips parsing.
			if ("cancel".Equals(msg) || "error".Equals(msg)) {
				GetUserInfoCallback (false, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			} else {
				JsonData json = JsonDb.Parse (msg);
				for (int i = 0; i < json.Count; i++) {
					Debug.Log (json[i]);
				}
				// Gender becomes M only when the field matches 男, and F otherwise. The WeChat
				// reply uses 1 for male instead.
				string gender = json["gender"].Equals("男") ? "M" : "F";

				GetUserInfoCallback(true, json["openId"].ToString(), json["nickname"].ToString (), gender, json["headImgUrl"].ToString(), json["type"].ToString());
			}
		}
	}

	internal void LogoutQQ()
	{
		// Calls out only when actually running on Android, so it does nothing in the editor.
		if (Application.platform == RuntimePlatform.Android) {
			JO.Call("logoutQQ");
		}
	}

	internal void GetUserInfoFromWeiXin(AccountManager.GetUserInfoDelegate Callback)
	{
		this.GetUserInfoCallback = Callback;
		JO.Call("loginWeiXin", gameObject.name, "GetUserInfoFromWeiXinCallback");
	}

	void GetUserInfoFromWeiXinCallback(string msg)
	{
		if (GetUserInfoCallback != null) {
			if ("cancel".Equals(msg) || "error".Equals(msg)) {
				GetUserInfoCallback (false, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			} else {
				JsonData json = JsonDb.Parse (msg);
				for (int i = 0; i < json.Count; i++) {
					Debug.Log (json[i]);
				}
				string gender = json["gender"].Equals("1") ? "M" : "F";

				GetUserInfoCallback(true, json["openId"].ToString(), json["nickname"].ToString (), gender, json["headImgUrl"].ToString(), json["type"].ToString());
			}
		}
	}

	internal void LogoutWeiXin()
	{
		
	}
}
