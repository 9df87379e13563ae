/*
 * Manages the player's account: it gets an identity from a platform login component or from saved
 * PlayerPrefs, registers and authenticates it with the game server to get a bearer token, then
 * fetches the server's user record that backs the level, exp, point and other properties. Login
 * runs as a chain of asynchronous HTTP callbacks (register, then auth, then user info). The
 * caller's bool callback is kept in AuthSuccessAction, passed along the chain, and called at
 * whichever step ends it. The token is sent in the Authorization header of ranking, battle ticket,
 * battle result and reward requests. It is refreshed once by a timer and again whenever the app
 * regains focus. Reward requests send an RSA-encrypted JSON payload and report the point and exp
 * gained through ExpAndPointCallbackDelegate.
 */
namespace Account
{
    using System.Collections.Generic;
    using Fancy;
    using LitJson;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using Http = Net.HttpService;

    /// <summary>
    /// 帐号系统管理
    /// </summary>
    public class AccountManager : MonoBehaviour
    {
        #region 参数类型定义·

        /// <summary>
        /// 帐号授权登录类型
        /// </summary>
        internal enum LoginTypeEnum
        {
            /// <summary>
            /// Each value picks one platform component and one provider method in
            /// GetUserInfoFromTencent and Logout; the chosen value is remembered in
            /// currLoginTypeEnum.
            /// </summary>
            Android_QQ,
            Android_WeiXin,
            IOS_QQ,
            IOS_WeiXin,
        }

        /// <summary>
        /// 领取奖励触发状态
        /// </summary>
        internal enum CheckRewardAction
        {
            /// <summary>
            /// The member name itself, via ToString(), is sent as the action field of reward
            /// payloads, so renaming a member changes the text the server receives.
            /// </summary>
            day_login,  // 每日登录
            battle_win, // 战斗胜利
            battle_lose,// 战斗失败
            single_game,// 单机对战
        }

        /// <summary>
        /// 获取微信授权回调函数
        /// </summary>
        internal delegate void GetUserInfoDelegate(bool success, string openId,
            string nickname, string gender, string headimgurl, string type);

        /// <summary>
        /// 获取奖励回调函数
        /// </summary>
        internal delegate void ExpAndPointCallbackDelegate(int rewardPoint, int rewardExp);

        /// <summary>
        /// 奖励请求提交的数据
        /// </summary>
        private struct DayLoginData
        {
            /// <summary>
            /// Used for both daily login and battle rewards: an instance is passed to JsonDb.Parse,
            /// and the resulting string is what gets RSA-encrypted and posted as the single "data"
            /// field.
            /// </summary>
            public string transaction_no;
            public string action;
            public int user_id;
            public string date;
        }

        #endregion
        #region 实例及初始化
        /// <summary>
        /// 本地保存ID和密钥的Key·
        /// </summary>
        private const string SaveKey_OpenId = "openId";
        /// <summary>
        /// These keys serve two purposes: they are PlayerPrefs keys and also POST field names in
        /// the register and auth requests, so renaming one changes both. The open id is the
        /// exception, because its request field is the literal "openid" and not SaveKey_OpenId.
        /// </summary>
        private const string SaveKey_Nickname = "nickname";
        private const string SaveKey_Gender = "gender";
        private const string SaveKey_HeadImg = "headimgurl";
        private const string SaveKey_Type = "type";
        private const string SaveKey_PW = "password";

        /// <summary>
        /// Lazily created singleton. Unity's overloaded bool test treats a destroyed component as
        /// missing, so after OnDestroy (or a destroyed object) the next Instance access builds a
        /// new GameObject that survives scene loads.
        /// </summary>
        private static AccountManager instance;
        internal static AccountManager Instance
        {
            get
            {
                if (!instance)
                {
                    GameObject go = new GameObject("AccountManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<AccountManager>();
                }

                return instance;
            }
        }

        private void OnDestroy()
        {
            instance = null;
        }
        #endregion

        /// <summary>
        /// RefreshToken posts only when openId and password are both set, so regaining focus before
        /// login or after Logout sends nothing.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            // 每次从后台回到游戏刷新Token
            if (focusStatus)
            {
                RefreshToken();
            }
        }

        /// <summary>
        /// Holds the pending callback for the current login chain. Each step that ends the chain
        /// calls it with the outcome, and most steps then set it to null so it is not called twice.
        /// </summary>
        private System.Action<bool> AuthSuccessAction;
        // 登录授权保存的本地数据
        private string openId;
        private string nickname;
        private string gender;
        private string headimgurl;
        private string login_type;
        private string password;

        // 保存从服务器获取的Token和初始信息。
        private string token;
        /// <summary>
        /// The "user" object from the getUserInfo reply, later replaced by the one in
        /// exp_change_request replies. It is non-null exactly while HasLogined is true, and every
        /// int property below reads one field from it.
        /// </summary>
        private JsonData userInfoFromFancyServer;

        // 用户信息属性
        internal bool HasLogined
        {
            get
            {
                return userInfoFromFancyServer != null;
            }
        }

        internal string HeadImgUrl
        {
            get
            {
                // Returns a fixed default image address when no head image was received or saved,
                // so UI code never gets null or an empty string here.
                return string.IsNullOrEmpty(headimgurl) 
                    ? "http://game-server.example/app/webroot/images/qrs.jpg" : headimgurl;
            }
        }
        internal string OpenId { get { return openId; } }
        internal string UserNickname { get { return nickname; } }
        internal string LoginType { get { return login_type; } }
        /// <summary>
        /// 数据库ID, 可用于查询信息, 打赏, 上传成绩
        /// </summary>
        internal int UserId
        {
            get
            {
                // Returns 0 before login. Requests that send user_id are guarded by HasLogined, so
                // they never send 0. The explicit int cast expects the "id" field to hold an
                // integer.
                if (userInfoFromFancyServer == null) return 0;

                return (int)userInfoFromFancyServer["id"];
            }
        }
        /// <summary>
        /// 游戏系统玩家等级
        /// </summary>
        internal int Level
        {
            get
            {
                if (userInfoFromFancyServer == null) return 0;
                return (int)userInfoFromFancyServer["level"];
            }
        }
        /// <summary>
        /// 玩家幸运抽奖次数
        /// </summary>
        internal int LuckyDraw
        {
            get
            {
                if (userInfoFromFancyServer == null) return 0;
                return (int)userInfoFromFancyServer["lucky_draw"];
            }
        }
        /// <summary>
        /// 玩家经验
        /// </summary>
        internal int EXP
        {
            get
            {
                if (userInfoFromFancyServer == null) return 0;
                return (int)userInfoFromFancyServer["exp"];
            }
        }
        /// <summary>
        /// 获胜场数
        /// </summary>
        internal int Winning
        {
            get
            {
                if (userInfoFromFancyServer == null) return 0;
                return (int)userInfoFromFancyServer["winning"];
            }
        }
        /// <summary>
        /// 商城积分 可用于购买商品
        /// </summary>
        internal int Point
        {
            get
            {
                if (userInfoFromFancyServer == null) return 0;
                return (int)userInfoFromFancyServer["point"];
            }
        }
        /// <summary>
        /// Null until AuthToFancyServerCallback stores the first access_token, and set back to null
        /// by Logout.
        /// </summary>
        internal string Token { get { return token; } }

        // Server Url ...
        internal string ServerUrl
        {
            get
            {
                // Every request path in this class is appended to this base address.
                return "http://www.game-server.example:8028/";
            }
        }

        // Local Record!
        // 检查本地是否保存了最近一次授权登录信息
        internal void IsLocalOpenIdValid(System.Action<bool> Callback)
        {
            // Loads all six saved values into the fields, whether or not they are usable.
            // GetString returns an empty string for missing keys, so a fresh install leaves openId
            // empty rather than null. The callback runs synchronously and gets true only when an
            // openId was saved; RegisterWithLocalOpenId then reuses these fields.
            openId = PlayerPrefs.GetString(SaveKey_OpenId);
            nickname = PlayerPrefs.GetString(SaveKey_Nickname);
            gender = PlayerPrefs.GetString(SaveKey_Gender);
            headimgurl = PlayerPrefs.GetString(SaveKey_HeadImg);
            login_type = PlayerPrefs.GetString(SaveKey_Type);
            password = PlayerPrefs.GetString(SaveKey_PW);
            if (Callback != null)
            {
                Callback(!string.IsNullOrEmpty(openId));
            }
        }

        // 未登录时的构建游客
        internal void SetGuestInfo()
        {
            // Random.Range with int bounds excludes the upper bound, so each of the four appended
            // digits is 0 to 9. For example, draws of 0, 4, 7 and 1 give the prefix followed by
            // "0471". Only nickname changes, so HasLogined stays false.
            nickname = "游客" + Random.Range(0, 10) + Random.Range(0, 10) + Random.Range(0, 10) + Random.Range(0, 10);
        }

        // 注销
        internal void Logout()
        {
            Debug.Log(">>>>>>>>> Logout");
            // DeleteAll removes every PlayerPrefs key of the app, not just the six login keys.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            // currLoginTypeEnum is only set by GetUserInfoFromTencent. If that was never called,
            // it still holds the enum default (Android_QQ, the first member), and that branch
            // runs.
            switch (currLoginTypeEnum)
            {
                case LoginTypeEnum.Android_QQ:
                    TencentLogin_Android.Instance.LogoutQQ();
                    break;
                case LoginTypeEnum.Android_WeiXin:
                    TencentLogin_Android.Instance.LogoutWeiXin();
                    break;
                case LoginTypeEnum.IOS_QQ:
                    TencentLogin_IOS.Instance.LogoutQQ();
                    break;
                case LoginTypeEnum.IOS_WeiXin:
                    TencentLogin_IOS.Instance.LogoutWeiXin();
                    break;
            }

            openId = null;
            password = null;
            token = null;
            // 抽奖面板保存的Token副本也一并清除
            PanelPrizeDraw.Token = null;
            // After this, HasLogined is false and every int property returns 0. A RefreshToken
            // already scheduled by AuthToFancyServer still fires later, but it sends nothing
            // because openId and password are now null.
            userInfoFromFancyServer = null;
        }

        // 调用平台接口获取微信和QQ相关信息，并登录（获取权限，获取用户信息）服务器
        private LoginTypeEnum currLoginTypeEnum;
        /// <summary>
        /// Remembers the login type for Logout, stores the caller's callback for the whole chain,
        /// and hands GetUserInfoCallback to the chosen platform component. That component calls it
        /// back with the identity fields.
        /// </summary>
        internal void GetUserInfoFromTencent(LoginTypeEnum login_type_enum, System.Action<bool> Callback)
        {
            currLoginTypeEnum = login_type_enum;
            AuthSuccessAction = Callback;
            switch (login_type_enum)
            {
                case LoginTypeEnum.Android_QQ:
                    TencentLogin_Android.Instance.GetUserInfoFromQQ(GetUserInfoCallback);
                    break;
                case LoginTypeEnum.Android_WeiXin:
                    TencentLogin_Android.Instance.GetUserInfoFromWeiXin(GetUserInfoCallback);
                    break;
                case LoginTypeEnum.IOS_QQ:
                    TencentLogin_IOS.Instance.GetUserInfoFromQQ(GetUserInfoCallback);
                    break;
                case LoginTypeEnum.IOS_WeiXin:
                    TencentLogin_IOS.Instance.GetUserInfoFromWeiXin(GetUserInfoCallback);
                    break;
            }
        }
        /// <summary>
        /// On success, copies the identity into the fields, then derives password as the
        /// 32-character MD5 of openId so the same openId always yields the same password.
        /// RegisterToFancyServer then continues the chain.
        /// </summary>
        private void GetUserInfoCallback(bool success, string openId, 
            string nickname, string gender, string headimgurl, string login_type)
        {
            if (!success)
            {
                // Authorization failure ends the chain here, and no server request is made.
                AuthSuccessAction(false);
                DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "帐号授权失败!");
                return;
            }
            this.openId = openId;
            this.nickname = nickname;
            this.gender = gender;
            this.headimgurl = headimgurl;
            this.login_type = login_type;

            // 根据现有信息生成用于授权的密钥
            password = MD5Tool.GetMD5_32(openId);

            RegisterToFancyServer();
        }

        /// <summary>
        /// Fills the fields with a fixed identity and runs the same registration chain as a real
        /// login, so the same server account is used on every call.
        /// </summary>
        internal void RegisterTest(System.Action<bool> Callback)
        {
            AuthSuccessAction = Callback;
            openId = "AAAAAAAAAA2";
            nickname = "BBBBBB";
            gender = "M";
            headimgurl = "http://m.image-host.example/upload/info/20160716/146865274961534.png";
            login_type = "qq";
            password = MD5Tool.GetMD5_32(openId);
            Debug.Log("password generated");
            RegisterToFancyServer();
        }

        // 注册/授权服务器
        internal void RegisterWithLocalOpenId(System.Action<bool> Callback)
        {
            // Relies on fields already filled by IsLocalOpenIdValid or an earlier login. If openId
            // is empty, RegisterToFancyServer only logs an error and this callback is never
            // called.
            AuthSuccessAction = Callback;
            RegisterToFancyServer();
        }
        private void RegisterToFancyServer()
        {
            // Saving happens before the request, so the identity is persisted even if registration
            // later fails.
            if (!string.IsNullOrEmpty(openId))
            {
                // 保存当次信息
                PlayerPrefs.SetString(SaveKey_OpenId, openId);
                PlayerPrefs.SetString(SaveKey_Nickname, nickname);
                PlayerPrefs.SetString(SaveKey_Gender, gender);
                PlayerPrefs.SetString(SaveKey_HeadImg, headimgurl);
                PlayerPrefs.SetString(SaveKey_Type, login_type);
                PlayerPrefs.SetString(SaveKey_PW, password);
                PlayerPrefs.Save();

                // The request body repeats the saved values; only the open id uses the literal
                // "openid" key instead of its PlayerPrefs key.
                Dictionary<string, string> post = new Dictionary<string, string>();
                post.Add("openid", openId);
                post.Add(SaveKey_Nickname, nickname);
                post.Add(SaveKey_Gender, gender);
                post.Add(SaveKey_HeadImg, headimgurl);
                post.Add(SaveKey_Type, login_type);
                post.Add(SaveKey_PW, password);

                Http.Post(ServerUrl + "/api/users/register", post, RegisterToFancyServerCallback);
                // Every login step shows the wait panel right after sending and hides it first
                // thing in its callback.
                PanelWait.Show();
            }
            else
            {
                Debug.LogError(">>>>>>>>>>>>>>>>>>>>>>> OpenId is null or empty");
            }
        }
        private void RegisterToFancyServerCallback(Http.ResultType resultType, string result)
        {
            PanelWait.Hide();
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>> RegisterToFancyServerCallback：" + resultType + " : " + result);
            // Only the three listed result types are handled. Any other value hides the panel and
            // leaves AuthSuccessAction pending.
            switch (resultType)
            {
                case Http.ResultType.NoNetwork:
                    DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "网络连接失败!");
                    if (AuthSuccessAction != null)
                    {
                        AuthSuccessAction(false);
                        AuthSuccessAction = null;
                    }    
                    break;

                case Http.ResultType.LoadFailed:
                    DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "服务器错误!");
                    if (AuthSuccessAction != null)
                    {
                        AuthSuccessAction(false);
                        AuthSuccessAction = null;
                    }
                    break;

                case Http.ResultType.Success:
                    try
                    {
                        JsonData jd = JsonDb.Parse(result);
                        string errcode = jd["errcode"].ToString();
                        // Both a new registration (200) and an already-registered openId (400)
                        // continue to auth, so a returning player logs in through this same
                        // register call.
                        if ("200".Equals(errcode) || "400".Equals(errcode))  // 成功（200）或是用户已存在（400）
                        {
                            AuthToFancyServer();
                        }
                        else
                        {
                            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "服务器错误!");
                            if (AuthSuccessAction != null)
                            {
                                AuthSuccessAction(false);
                                AuthSuccessAction = null;
                            }
                        }
                    }
                    catch
                    {
                        DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "服务器错误!");
                        if (AuthSuccessAction != null)
                        {
                            AuthSuccessAction(false);
                            AuthSuccessAction = null;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the same openid and password pair as registration. RefreshToken is scheduled by
        /// its method name through Invoke, so the string must match that method.
        /// </summary>
        private void AuthToFancyServer()
        {
            Dictionary<string, string> post = new Dictionary<string, string>();
            post.Add("openid", openId);
            post.Add(SaveKey_PW, password);
            Http.Post(ServerUrl + "/api/users/auth", post, AuthToFancyServerCallback);
            PanelWait.Show();

            // 3300秒后刷新token
            Invoke("RefreshToken", 3300);
        }

        private void AuthToFancyServerCallback(Http.ResultType resultType, string result)
        {
            PanelWait.Hide();
            Debug.Log(">>>>>>>>>>>>>>>>>>>>>>> AuthToFancyServerCallback：" + resultType);
            switch (resultType)
            {
                case Http.ResultType.NoNetwork:
                    DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "网络连接失败!");
                    if (AuthSuccessAction != null)
                    {
                  
                        AuthSuccessAction(false);
                        AuthSuccessAction = null;
                    }
                    break;

                case Http.ResultType.LoadFailed:
                    DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "服务器错误!");
                    if (AuthSuccessAction != null)
                    {
                        AuthSuccessAction(false);
                        AuthSuccessAction = null;
                    }
                    break;

                case Http.ResultType.Success:
                    try
                    {
                        JsonData jd = JsonDb.Parse(result);
                        // Unlike registration, only 200 counts as success here. The token is read
                        // with LitJson's explicit string cast.
                        if ("200".Equals(jd["errcode"].ToString()))
                        {
                            token = (string)jd["access_token"];
                            // 授权成功获取到token后获取的玩家用信息
                            GetUserInfoFromFancyServer(AuthSuccessAction);
                        }
                        else
                        {
                            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "授权失败!");
                            if (AuthSuccessAction != null)
                            {
                                AuthSuccessAction(false);
                                AuthSuccessAction = null;
                            }
                        }
                    }
                    catch
                    {
                        DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "授权失败!");
                        if (AuthSuccessAction != null)
                        {
                            AuthSuccessAction(false);
                            AuthSuccessAction = null;
                        }
                    }
                    break;
            }
        }

        // 刷新Token
        private void RefreshToken()
        {
            // A silent background request: no wait panel and no callback. The reply only updates
            // token.
            if (!string.IsNullOrEmpty(openId) && !string.IsNullOrEmpty(password))
            {
                Dictionary<string, string> post = new Dictionary<string, string>();
                post.Add("openid", openId);
                post.Add(SaveKey_PW, password);
                Http.Post(ServerUrl + "/api/users/auth", post, RefreshTokenCallback);
            }
        }
        /// <summary>
        /// The token is replaced only for a successful reply with errcode 200. Every other outcome,
        /// including a parse error swallowed by the empty catch, keeps the old token.
        /// </summary>
        private void RefreshTokenCallback(Http.ResultType resultType, string result)
        {
            if (resultType == Http.ResultType.Success)
            {
                try
                {
                    JsonData jd = JsonDb.Parse(result);
                    if ("200".Equals(jd["errcode"].ToString()))
                    {
                        token = (string)jd["access_token"];
                    }
                }
                catch
                {
                }
            }
        }

        // 向服务器请求用户信息
        internal void GetUserInfoFromFancyServer(System.Action<bool> Callback)
        {
            // Also callable directly, for example to reload the user record. It replaces any
            // pending AuthSuccessAction, so a callback from an unfinished chain is dropped. With a
            // null token, the header value is just "Bearer ".
            AuthSuccessAction = Callback;
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Authorization", "Bearer " + token);

            PanelWait.Show();
            Http.Get(ServerUrl + "/api/users/getUserInfo", header, GetUserInfoFromFancyServerCallback);
        }
        private void GetUserInfoFromFancyServerCallback(Http.ResultType resultType, string result)
        {
            Debug.Log("UserInfoFromFancyServer: " + result);
            PanelWait.Hide();
            switch (resultType)
            {
                case Http.ResultType.Success:
                    try
                    {
                        JsonData jd = JsonDb.Parse(result);
                        if ("200".Equals(jd["errcode"].ToString()))
                        {
                            // This is the only place HasLogined becomes true, and the only point
                            // in the login chain where the callback gets true.
                            userInfoFromFancyServer = jd["user"];
                            if (AuthSuccessAction != null)
                            {
                                AuthSuccessAction(true);
                                AuthSuccessAction = null;
                            }
                        }
                        else
                        {
                            DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "获取用户信息失败!");
                            if (AuthSuccessAction != null)
                            {
                                AuthSuccessAction(false);
                                AuthSuccessAction = null;
                            }
                        }
                    }
                    catch
                    {
                        DialogAlert.Show(Resources.Load("Prefabs/UI/DialogAlert"), "提示", "获取用户信息失败!");
                        if (AuthSuccessAction != null)
                        {
                            AuthSuccessAction(false);
                            AuthSuccessAction = null;
                        }
                    }
                    break;

                // Network and server failures at this step end the chain without the alert dialog
                // that the earlier steps show.
                default:
                    if (AuthSuccessAction != null)
                    {
                        AuthSuccessAction(false);
                        AuthSuccessAction = null;
                    }
                    break;
            }
        }

        // 玩家Level勋章排行;
        internal JsonData levelRankingJson;
        /// <summary>
        /// Kept after use; a late reply calls whichever callback was stored most recently.
        /// </summary>
        private System.Action<bool> GetLevelRankingCallbackAction;
        /// <summary>
        /// Before login this returns without calling the callback at all. On success, the whole
        /// parsed reply is stored in levelRankingJson. "Success" here means the reply parsed;
        /// errcode is not checked.
        /// </summary>
        internal void GetLevelRanking(System.Action<bool> Callback)
        {
            if (!HasLogined)
            {
                Debug.LogError("未登录无法获取排行");
                return;
            }
            GetLevelRankingCallbackAction = Callback;
            Dictionary<string, string> post = new Dictionary<string, string>();
            post.Add("user_id", UserId.ToString());
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Authorization", "Bearer " + token);
            Http.Post(ServerUrl + "/api/getLevelRanking", post, header, GetLevelRankingCallback);
        }
        private void GetLevelRankingCallback(Http.ResultType resultType, string result)
        {
            Debug.Log("GetLevelRankingCallback:" + result);
            switch (resultType)
            {
                case Http.ResultType.Success:
                    try
                    {
                        levelRankingJson = JsonDb.Parse(result);             
                        if (GetLevelRankingCallbackAction != null)
                        {
                            GetLevelRankingCallbackAction(true);
                        }
                    }
                    catch
                    {
                        if (GetLevelRankingCallbackAction != null)
                        {
                            GetLevelRankingCallbackAction(false);
                        }
                    }
                    // Returning here skips the shared failure call below, which handles every
                    // non-success result type.
                    return;
            }

            if (GetLevelRankingCallbackAction != null)
            {
                GetLevelRankingCallbackAction(false);
            }
        }

        // 玩家Winning勇者排行; 
        internal JsonData winningRankingJson;
        private System.Action<bool> GetWinningRankingCallbackAction;
        /// <summary>
        /// Same flow as GetLevelRanking, but with its own callback field and its own result field,
        /// winningRankingJson.
        /// </summary>
        internal void GetWinningRanking(System.Action<bool> Callback)
        {
            if (!HasLogined)
            {
                Debug.LogError("未登录无法获取排行");
                return;
            }
            GetWinningRankingCallbackAction = Callback;
            Dictionary<string, string> post = new Dictionary<string, string>();
            post.Add("user_id", UserId.ToString());
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Authorization", "Bearer " + token);
            Http.Post(ServerUrl + "/api/getWinningRanking", post, header, GetWinningRankingCallback);
        }
        private void GetWinningRankingCallback(Http.ResultType resultType, string result)
        {
            Debug.Log("GetWinningRankingCallback:" + result);
            switch (resultType)
            {
                case Http.ResultType.Success:
                    try
                    {
                        winningRankingJson = JsonDb.Parse(result);               
                        if (GetWinningRankingCallbackAction != null)
                        {
                            GetWinningRankingCallbackAction(true);
                        }
                    }
                    catch
                    {
                        if (GetWinningRankingCallbackAction != null)
                        {
                            GetWinningRankingCallbackAction(false);
                        }
                    }
                    return;
            }
            if (GetWinningRankingCallbackAction != null)
            {
                GetWinningRankingCallbackAction(false);
            }
        }

        // 玩家Point勇者排行; 
        internal JsonData pointRankingJson;
        private System.Action<bool> GetPointRankingCallbackAction;
        /// <summary>
        /// Same flow as GetLevelRanking, storing the parsed reply in pointRankingJson.
        /// </summary>
        internal void GetPointRanking(System.Action<bool> Callback)
        {
            if (!HasLogined)
            {
                Debug.LogError("未登录无法获取排行");
                return;
            }
            GetPointRankingCallbackAction = Callback;
            Dictionary<string, string> post = new Dictionary<string, string>();
            post.Add("user_id", UserId.ToString());
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Authorization", "Bearer " + token);
            Http.Post(ServerUrl + "/api/getPointRanking", post, header, GetPointRankingCallback);
        }
        private void GetPointRankingCallback(Http.ResultType resultType, string result)
        {
            Debug.Log("GetPointRankingCallback:" + result);
            switch (resultType)
            {
                case Http.ResultType.Success:
                    try
                    {
                        pointRankingJson = JsonDb.Parse(result);
                        if (GetPointRankingCallbackAction != null)
                        {
                            GetPointRankingCallbackAction(true);
                        }
                    }
                    catch
                    {
                        if (GetPointRankingCallbackAction != null)
                        {
                            GetPointRankingCallbackAction(false);
                        }
                    }
                    return;
            }

            if (GetPointRankingCallbackAction != null)
            {
                GetPointRankingCallbackAction(false);
            }
        }

        // 对战开始时获取对战凭据
        private string warTicket;
        /// <summary>
        /// Has no callback; the ticket only lands in warTicket, where
        /// SubmitBattleResultByRoomCreater consumes it.
        /// </summary>
        internal void GetTicketOnStartWar()
        {
            Debug.Log(">>>>>>>>>>>>> 获取战前Ticket");
            if (!HasLogined)
            {
                Debug.LogError("未登录无法获取战前Ticket");
                return;
            }
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Authorization", "Bearer " + token);
            Http.Get(ServerUrl + "/api/getTicket", header, GetTicketOnStartWarCallback);
        }
        private void GetTicketOnStartWarCallback(Http.ResultType resultType, string result)
        {
            // resultType is not checked: the reply text is parsed whatever the outcome, and a
            // parse failure only logs.
            Debug.Log(result);
            try
            {
                JsonData jd = JsonDb.Parse(result);
                string errcode = jd["errcode"].ToString();
                if ("200".Equals(errcode))
                {
                    warTicket = jd["ticket"].ToString();
                    // 在编辑器中模拟获胜时获取奖励
                    if (Application.isEditor)
                    {
                        // In the Unity editor, each ticket received immediately triggers a
                        // battle_win reward request with no callback.
                        SubmitBattleResultEveryone(CheckRewardAction.battle_win, null);
                    }
                }
                else
                {
                    Debug.LogError("获取战斗票据失败!");
                }
            }
            catch
            {
                Debug.LogError("获取战斗票据Json解析失败!");
            }

        }

        // 游戏中发送对战结果
        internal void SubmitBattleResultByRoomCreater(int winner_user_id, string winner_heroName)
        {
            Debug.Log(">>>>>>>>>>>>> 提交战斗结算" + winner_user_id + " | " + winner_heroName);
            if (!HasLogined)
            {
                Debug.LogError("未登录无法提交战斗结算");
                return;
            }

            // Without a ticket, nothing is sent and nothing is logged.
            if (!string.IsNullOrEmpty(warTicket))
            {
                Dictionary<string, string> post = new Dictionary<string, string>();
                post.Add("user_id", winner_user_id.ToString());
                post.Add("role", winner_heroName);
                post.Add("ticket", warTicket);

                Dictionary<string, string> header = new Dictionary<string, string>();
                header.Add("Authorization", "Bearer " + token);

                Http.Post(ServerUrl + "/api/saveUserRanking", post, header, SubmitBattleResultByRoomCreaterCallback);
                // Cleared right after posting, so one ticket backs at most one submission even if
                // that post fails.
                warTicket = null;
            }
        }
        private void SubmitBattleResultByRoomCreaterCallback(Http.ResultType resultType, string result)
        {
            Debug.Log("SubmitBattleResultByRoomCreaterCallback: " + result);
            try
            {
                // The reply is only logged. No state changes and no caller is notified.
                JsonData jd = JsonDb.Parse(result);
                string errcode = jd["errcode"].ToString();
                if ("200".Equals(errcode))
                {
                }
                else
                {
                    Debug.LogError("提交战斗结算数据失败!");
                }
            }
            catch
            {
                Debug.LogError("提交战斗结算返回数据Json解析失败!");
            }
        }

        // 提交对战结果，获取经验和点数奖励
        internal void SubmitBattleResultEveryone(CheckRewardAction action, ExpAndPointCallbackDelegate Callback)
        {
            // The callback is stored before the login check, so the not-logged-in path can report
            // (0, 0) synchronously.
            SubmitBattleResultEveryoneCallbackAction = Callback;

            if (!HasLogined)
            {
                if (SubmitBattleResultEveryoneCallbackAction != null)
                {
                    SubmitBattleResultEveryoneCallbackAction(0, 0);
                }
                return;
            }

            DayLoginData rewardData = new DayLoginData();
            // transaction_no is the 17-digit local timestamp down to milliseconds plus two random
            // digits (19 characters). Two requests in the same millisecond differ only in that
            // 0–99 suffix.
            rewardData.transaction_no = System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + Random.Range(0, 10) + Random.Range(0, 10);
            rewardData.action = action.ToString();
            rewardData.user_id = UserId;
            rewardData.date = System.DateTime.Now.ToString("yyyyMMdd");

            // The serialized record is encrypted with the embedded public key, and the Base64
            // result is the only field in the request body.
            string plain = JsonDb.Parse(rewardData);
            string rsaData = Fancy.RSA.EncryptedBase64WithPublicPem(plain,
            "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCjt4N3/oPqjAKcdAmOYAw3jgDW\r\n1KcwGivA1/eU9+Uuruow26jTTLW3GWTYbI6PKij88kWjEpG9tyemGggi13UsJiD0\r\noUrBx34CfYyM+5XMSEYhCvwG9HBjd0Sn8oKGTl0ZQHQYwBJdnYCrJBAnJgvIhp8Q\r\naXrgZIuS0Ltt+pvCkwIDAQAB\r\n-----END PUBLIC KEY-----");
            Debug.Log("rsaData:" + rsaData);
            Dictionary<string, string> up = new Dictionary<string, string>();
            up.Add("data", rsaData);

            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Authorization", "Bearer " + token);

            Http.Post(ServerUrl + "/api/users/exp_change_request", up, header, SubmitBattleResultEveryoneCallback);
        }

        private void SubmitBattleResultEveryoneCallback(Http.ResultType resultType, string result)
        {
            Debug.Log("SubmitBattleResultEveryoneCallback:" + result);
            if (resultType == Http.ResultType.Success)
            {
                try
                {
                    JsonData jd = JsonDb.Parse(result);
                    // The reward is computed as a difference against the old record. For example,
                    // Point 120 before and 150 in the new "user", with EXP unchanged, gives
                    // rewardPoint 30 and rewardExp 0, so the callback gets (30, 0).
                    int oldPoint = Point;
                    int oldExp = EXP;
                    if ("200".Equals(jd["errcode"].ToString()))
                    {
                        // A 200 reply replaces the user record even when nothing was gained. In
                        // that case, and for any failure or parse error, control falls through to
                        // the (0, 0) call below.
                        userInfoFromFancyServer = jd["user"];
                        int rewardPoint = Point - oldPoint;
                        int rewardExp = EXP - oldExp;
                        if (rewardPoint > 0 || rewardExp > 0)
                        {
                            // 获得经验（反馈提示）
                            if (SubmitBattleResultEveryoneCallbackAction != null)
                            {
                                SubmitBattleResultEveryoneCallbackAction(rewardPoint, rewardExp);
                            }
                            return;
                        }
                    }
                }
                catch
                { }
            }
            // 无奖励的话传0
            if (SubmitBattleResultEveryoneCallbackAction != null)
            {
                SubmitBattleResultEveryoneCallbackAction(0, 0);
            }
        }

        // 处理每日登录奖励 这个会发送两条信息 首先是点数信息 然后是经验信息，最后回调返回获得的点数和经验。
        internal void DayLogin(ExpAndPointCallbackDelegate Callback)
        {
            // Runs two requests in sequence, points first and then exp. Their results are kept in
            // the rewardPoint and rewardExp fields between callbacks and reported together at the
            // end.
            DayLoginCallbackAction = Callback;
            if (userInfoFromFancyServer != null)
            {
                rewardPoint = 0;
                // 点数代码
                DayLoginData rewardData = new DayLoginData();
                rewardData.transaction_no = System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + Random.Range(0, 10) + Random.Range(0, 10);
                rewardData.action = CheckRewardAction.day_login.ToString();
                rewardData.user_id = UserId;
                rewardData.date = System.DateTime.Now.ToString("yyyyMMdd");

                string plain = JsonDb.Parse(rewardData);

                string rsaData = Fancy.RSA.EncryptedBase64WithPublicPem(plain,
                "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCjt4N3/oPqjAKcdAmOYAw3jgDW\r\n1KcwGivA1/eU9+Uuruow26jTTLW3GWTYbI6PKij88kWjEpG9tyemGggi13UsJiD0\r\noUrBx34CfYyM+5XMSEYhCvwG9HBjd0Sn8oKGTl0ZQHQYwBJdnYCrJBAnJgvIhp8Q\r\naXrgZIuS0Ltt+pvCkwIDAQAB\r\n-----END PUBLIC KEY-----");

                Dictionary<string, string> up = new Dictionary<string, string>();
                up.Add("data", rsaData);

                Dictionary<string, string> header = new Dictionary<string, string>();
                header.Add("Authorization", "Bearer " + token);

                Http.Post(ServerUrl + "/api/users/point_change_request", up, header, DayLoginPointsCallback);
            }
            else
            {
                // Before login, reports (0, 0) synchronously and sends nothing.
                DayLoginCallbackAction(0, 0);
            }
        }
        private void DayLoginPointsCallback(Http.ResultType resultType, string result)
        {
            Debug.Log("DayLoginPointsCallback:" + result);
            switch (resultType)
            {
                case Http.ResultType.Success:
                    try
                    {
                        JsonData jd = JsonDb.Parse(result);
                        // Unlike the battle reward, the amount is read directly from the reply's
                        // "point" field rather than computed from the record. A parse error leaves
                        // rewardPoint at 0, yet the exp request is still sent.
                        rewardPoint = (int)jd["point"];
                    }
                    catch
                    { }

                    rewardExp = 0;
                    //经验代码
                    DayLoginData rewardData = new DayLoginData();
                    // Builds a fresh transaction number, so the exp request is separate from the
                    // point request.
                    rewardData.transaction_no = System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + Random.Range(0, 10) + Random.Range(0, 10);
                    rewardData.action = CheckRewardAction.day_login.ToString();
                    rewardData.user_id = UserId;
                    rewardData.date = System.DateTime.Now.ToString("yyyyMMdd");

                    string plain = JsonDb.Parse(rewardData);
                    string rsaData = Fancy.RSA.EncryptedBase64WithPublicPem(plain,
                    "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCjt4N3/oPqjAKcdAmOYAw3jgDW\r\n1KcwGivA1/eU9+Uuruow26jTTLW3GWTYbI6PKij88kWjEpG9tyemGggi13UsJiD0\r\noUrBx34CfYyM+5XMSEYhCvwG9HBjd0Sn8oKGTl0ZQHQYwBJdnYCrJBAnJgvIhp8Q\r\naXrgZIuS0Ltt+pvCkwIDAQAB\r\n-----END PUBLIC KEY-----");
                    Debug.Log("rsaData:" + rsaData);
                    Dictionary<string, string> up = new Dictionary<string, string>();
                    up.Add("data", rsaData);

                    Dictionary<string, string> header = new Dictionary<string, string>();
                    header.Add("Authorization", "Bearer " + token);

                    Http.Post(ServerUrl + "/api/users/exp_change_request", up, header, DayLoginExpCallback);
                    
                    return;
            }
            // Reached for any non-success point result. The exp request is not sent.
            DayLoginCallbackAction(0, 0);
        }
        private void DayLoginExpCallback(Http.ResultType resultType, string result)
        {
            Debug.Log("DayLoginExpCallback:" + result);
            switch (resultType)
            {
                case Http.ResultType.Success:
                    try
                    {
                        JsonData jd = JsonDb.Parse(result);
                        // A parse error here leaves rewardExp at 0, but the callback still gets
                        // the point amount. For example, point 5 and exp 20 give (5, 20).
                        rewardExp = (int)jd["exp"];
                    }
                    catch
                    {
                    }
                    if (DayLoginCallbackAction != null)
                    {
                        DayLoginCallbackAction(rewardPoint, rewardExp);
                    }
                    return;
            }
            // A failed exp request reports (0, 0), even though the point step may already have set
            // rewardPoint.
            DayLoginCallbackAction(0, 0);
        }


        // 保存奖励回调接口
        private int rewardPoint;
        /// <summary>
        /// Used only by the DayLogin chain. Overlapping DayLogin calls share these two fields and
        /// the single DayLoginCallbackAction.
        /// </summary>
        private int rewardExp;
        /// <summary>
        /// Kept after use. A second SubmitBattleResultEveryone call overwrites it, so an earlier
        /// request's reply is reported to the newer callback.
        /// </summary>
        private ExpAndPointCallbackDelegate SubmitBattleResultEveryoneCallbackAction;
        private ExpAndPointCallbackDelegate DayLoginCallbackAction;

    }
}
