/*
 * Drives card activation from a camera QR scan. A scanned code stops the scanner, shows a progress
 * dialog and sends the code through ActivateManager. A successful reply triggers a fresh read of
 * the activated list before a congratulation message is shown. Closing the dialog restarts
 * scanning and re-arms the scan handler, so one code is handled per dialog cycle.
 */
using UnityEngine;

using Res;
using Http = Net.HttpService;

namespace Activate
{
	public class ActivationController : MonoBehaviour 
	{
		public static ActivationController instance;	

		public Dialog dialog;

		private CameraQRCodeScanner cameraScanner;
		private UI.PanelScanner panelScanner;
		
		/// <summary>
		/// Requires a CameraQRCodeScanner and a UI.PanelScanner on the same GameObject.
		/// </summary>
		void Awake()
		{
			instance = this;
			panelScanner = GetComponent<UI.PanelScanner> ();
			cameraScanner = GetComponent<CameraQRCodeScanner>();
			cameraScanner.RegisterScanedCallback(ScannerDidGetCode);

			if (dialog) {
				dialog.OnDialogClose = OnDialogClose;
			}
		}
		
		void OnDestroy()
		{
			instance = null;
			cameraScanner.StopScanning();
		}
		
		//这是条码扫描返回的回调函数
		private bool canDoGetCodeFun = true;
		/// <summary>
		/// canDoGetCodeFun drops every further scan result from the moment a code is accepted until
		/// OnDialogClose sets it back.
		/// </summary>
		public void ScannerDidGetCode(string code)
		{
			if (canDoGetCodeFun) {
				Debug.Log("Did get code: " + code);
				
				cameraScanner.StopScanning ();
				panelScanner.enabled = false;
				SoundPlayer.Play (panelScanner.sound);
				
				dialog.Show ("正在激活中。。。");
				ActivateManager.Instance.GetActiveResult (code, GetActiveResultCallback);
				canDoGetCodeFun = false;
			}
		}

		string currSerial;
		void GetActiveResultCallback(Http.ResultType resultType, string result)
		{
			Debug.Log (">>>>>>>>>>>>>>>>>>>>GetActiveResultPostCallback:" + result);
			
			switch (resultType) {
			case Http.ResultType.NoNetwork:
			{
				dialog.Show("无法连接网络！");
				break;
			}
			case Http.ResultType.LoadFailed:
			{
				dialog.Show("加载数据错误！");	
				break;
			}
			case Http.ResultType.Success:
			{
				LitJson.JsonData resultJson = JsonDb.Parse(result);		
				// errcode 0 means errmsg carries the newly activated serial, and 1 means errmsg is
				// a message to show. Any other value shows nothing and leaves the progress dialog
				// up.
				int errcode = (int)resultJson["errcode"];
				if(errcode == 0)
				{
					currSerial = (string)resultJson["errmsg"];
					ActivateManager.Instance.ReadActivedList(ReadActivedListCallback);
				}
				else if(errcode == 1)
				{
					dialog.Show((string)resultJson["errmsg"]);
				}
				break;
			}
			}
			
		}

		/// <summary>
		/// On a failed list read nothing new is shown, and the progress text stays until the user
		/// taps.
		/// </summary>
		void ReadActivedListCallback(bool success)
		{
			if (success) {
				string chineseName = ResManager.Instance.GetChineseNameBySerial (currSerial);

				// The label is chosen in order. A serial containing RS is a skill card, otherwise
				// one containing F is a character card, otherwise exactly PPK-MR shows the MR mode
				// name in place of the looked-up name.
				string dialogStr = "恭喜你！\n";
				//激活成功
				if (currSerial.Contains ("RS")) {
					dialogStr += "技能卡：";
				} else if (currSerial.Contains ("F")) {
					dialogStr += "角色卡：";
				} else if (currSerial.Equals ("PPK-MR")) {
					chineseName = "MR模式";
				}
				// Rich-text tags render the name in yellow at size 50 in the Unity UI Text.
				dialogStr += "<color=#ffff00><size=50>" + chineseName + "</size></color>";
				dialogStr += "\n激活成功";
				
				dialog.Show (dialogStr);
			}
			
		}

		void OnDialogClose()
		{
			cameraScanner.StartScanning();
			panelScanner.enabled = true;	
			canDoGetCodeFun = true;
		}
	}
}
