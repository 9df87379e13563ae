// Stand-in for Unity's Android Java bridge (AndroidJavaClass/AndroidJavaObject) as the game's Android sign-in
// (TencentLogin_Android) uses it: a sign-in service stand-in, plain, no checks. The activity's loginQQ / loginWeiXin
// (gameObjectName, callbackName) answer on the next frame, like UnitySendMessage from the sign-in SDK, for a user who
// signed in: SIGNIN_OPENID (default "android-user-1"), SIGNIN_NICKNAME (default "玩家"), SIGNIN_GENDER ("M" default, or
// "F"), SIGNIN_HEADIMGURL (default ""). Every other call (logoutQQ, ...) does nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            if ((methodName == "loginQQ" || methodName == "loginWeiXin") && args.Length >= 2)
            {
                string target = (string)args[0], callback = (string)args[1];
                string json = SignedInUser(methodName == "loginQQ");
                EngineHost.Post(() =>
                {
                    GameObject go = GameObject.Find(target);
                    if (go) go.SendMessage(callback, json);
                });
            }
        }

        // The reply fields the game reads: QQ gives gender as "男"/"女", WeChat as "1"/"2".
        static string SignedInUser(bool qq)
        {
            bool male = Setting("SIGNIN_GENDER", "M") != "F";
            var sb = new StringBuilder("{");
            Field(sb, "openId", Setting("SIGNIN_OPENID", "android-user-1")).Append(',');
            Field(sb, "nickname", Setting("SIGNIN_NICKNAME", "玩家")).Append(',');
            Field(sb, "gender", qq ? (male ? "男" : "女") : (male ? "1" : "2")).Append(',');
            Field(sb, "headImgUrl", Setting("SIGNIN_HEADIMGURL", "")).Append(',');
            Field(sb, "type", qq ? "qq" : "weixin");
            return sb.Append('}').ToString();
        }

        static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        static StringBuilder Field(StringBuilder sb, string key, string value)
        {
            sb.Append('"').Append(key).Append("\":\"");
            foreach (char c in value)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < 0x20) sb.AppendFormat("\\u{0:x4}", (int)c);
                else sb.Append(c);
            }
            return sb.Append('"');
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
