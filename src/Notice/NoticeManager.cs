/*
 * Fetches notice data from the game server through one lazily created instance: GetNoticeUrl keeps
 * the caller's callback, shows the wait panel, then sends an authenticated GET whose response goes
 * straight to that callback.
 */
using Account;
using Http = Net.HttpService;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace Notice
{
    public class NoticeManager
    {
        private static NoticeManager instance;

        private NoticeManager(){ }

        internal static NoticeManager Instance
        {
            get
            {
                return instance ?? (instance = new NoticeManager());
            }
        }

        private Http.HttpCallback successEvent;
        private string wwwUrl = "/api/getNotice";

        public void GetNoticeUrl(Http.HttpCallback _successEvent)
        {
            successEvent = _successEvent;
            PanelWait.Show();
            WWWGetNotice();
        }

        private void WWWGetNotice()
        {
            var headers = new Dictionary<string, string>
            {
                { "Authorization", "Bearer " + AccountManager.Instance.Token}
            };

            // The server address and the bearer token are both read from AccountManager at call
            // time, so each request uses its current state.
            Http.Get(AccountManager.Instance.ServerUrl + wwwUrl, headers, successEvent);
        }

        private void PanelWaitHide()
        {
            PanelWait.Hide();
        }
    }
}
