using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Net
{
    /// <summary>
    /// HTTP 请求：GET / POST 表单，回调在主线程执行
    /// </summary>
    public static class HttpService
    {
        public enum ResultType
        {
            NoNetwork,  // 没有连上服务器
            LoadFailed, // 服务器返回错误
            Success,
        }

        public delegate void HttpCallback(ResultType resultType, string result);

        private static Runner runner;

        public static void Get(string url, Dictionary<string, string> headers, HttpCallback callback)
        {
            // No post data makes the request a GET.
            Send(new WWW(url, null, headers), callback);
        }

        public static void Post(string url, Dictionary<string, string> form, HttpCallback callback)
        {
            Send(new WWW(url, ToForm(form)), callback);
        }

        public static void Post(string url, Dictionary<string, string> form, Dictionary<string, string> headers, HttpCallback callback)
        {
            // The form's own headers (its content type) plus the caller's.
            WWWForm wwwForm = ToForm(form);
            Dictionary<string, string> allHeaders = wwwForm.headers;
            foreach (KeyValuePair<string, string> header in headers)
            {
                allHeaders[header.Key] = header.Value;
            }
            Send(new WWW(url, wwwForm.data, allHeaders), callback);
        }

        private static WWWForm ToForm(Dictionary<string, string> fields)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> field in fields)
            {
                form.AddField(field.Key, field.Value);
            }
            return form;
        }

        private static void Send(WWW www, HttpCallback callback)
        {
            if (!runner)
            {
                GameObject o = new GameObject("HttpService");
                Object.DontDestroyOnLoad(o);
                runner = o.AddComponent<Runner>();
            }
            runner.StartCoroutine(Wait(www, callback));
        }

        private static IEnumerator Wait(WWW www, HttpCallback callback)
        {
            yield return www;

            ResultType resultType;
            string result;
            if (string.IsNullOrEmpty(www.error))
            {
                resultType = ResultType.Success;
                result = www.text;
            }
            else
            {
                // An error status or an unreadable reply came from a server; a refused,
                // unreachable or unresolvable connection means no server was reached.
                resultType = NoServer(www.error) ? ResultType.NoNetwork : ResultType.LoadFailed;
                result = www.error;
            }
            www.Dispose();

            if (callback != null)
            {
                callback(resultType, result);
            }
        }

        // Matches how the platforms word a failed connection or host lookup
        // ("ConnectFailure", "Unable to connect to ...", "Cannot resolve destination host").
        private static bool NoServer(string error)
        {
            string e = error.ToLowerInvariant();
            return e.Contains("connectfailure") || e.Contains("connect to") || e.Contains("connection refused")
                || e.Contains("resolve") || e.Contains("resolution");
        }

        /// <summary>
        /// 跨场景常驻，用来运行请求的协程
        /// </summary>
        private class Runner : MonoBehaviour
        {
        }
    }
}
