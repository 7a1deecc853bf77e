using UnityEngine;
using System;

/// <summary>
/// Talks to the game's server. A redeem code is sent as an HTTP GET through MyHttpRequest (7 s
/// timeout); the environment variable SERVER_SITE_URL, when set, replaces Const.SERVER_SITE_URL.
/// </summary>
public class ConnManager : Singleton<ConnManager>
{
	public delegate void OnRedeemCodeDelegate(bool bResult);

	protected ConnManager() {
	}


	public static string getServerUrl() {
		string url = Environment.GetEnvironmentVariable("SERVER_SITE_URL");
		if(string.IsNullOrEmpty(url)) {
			url = Const.SERVER_SITE_URL;
		}
		return url.TrimEnd('/');
	}//End of - getServerUrl


	/// <summary>
	/// The callback gets true only when the server answers "1" or "true". No answer, an error or
	/// a timeout gives false. What a granted code unlocks is up to the caller.
	/// </summary>
	public void sendRedeemCode(string code, OnRedeemCodeDelegate callback) {
		// A refused code is told to the player here; the caller only ends its waiting.
		OnRedeemCodeDelegate done = delegate(bool bResult) {
			if(!bResult) {
				Singleton<GameManager>.Instance.getCurrScene().alert("S_ALERT_REDEEM_CODE_REFUSED");
			}
			if(callback != null) {
				callback(bResult);
			}
		};
		string url = getServerUrl() + "/redeem?code=" + Uri.EscapeDataString(code);
		Utils.log("send redeem code: " + url);
		MyHttpRequest.send(url, delegate(string responsedData) {
			string answer = (responsedData != null) ? responsedData.Trim().ToLower() : string.Empty;
			done(answer == "1" || answer == "true");
		}, delegate(string errorMsg) {
			Utils.logWarning("cannot redeem the code: " + errorMsg);
			done(false);
		});
	}//End of - sendRedeemCode
}//End of - class
