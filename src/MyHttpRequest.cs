/*
 * Runs one HTTP GET at a time through a singleton. send stores the URL and callbacks and starts a
 * coroutine that waits on a WWW download, then passes either the text or the error string to the
 * matching callback. Update counts seconds since the send. Past 7 seconds while still connecting,
 * it stops the coroutine and reports "timeout!" instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MyHttpRequest : Singleton<MyHttpRequest>
{
	public delegate void OnResponseDelegate( string responsedData );
	public delegate void OnErrorDelegate( string errorMsg );

	public const float TIMEOUT = 7f;

	IEnumerator currCoroutine;
	
	string url;
	public OnResponseDelegate onResponseCB;
	public OnErrorDelegate onErrorCB;

	float elapsedTime;
	bool bConnecting;

	public static MyHttpRequest getInstance()
	{
		return Instance;
	}

	public static void send( string aUrl, OnResponseDelegate aCallback, OnErrorDelegate aErrorCB=null )
	{
		var requester = getInstance();
		requester._send( aUrl, aCallback, aErrorCB );
	}

	public void _send( string aUrl, OnResponseDelegate aCallback, OnErrorDelegate aErrorCB=null )
	{
		if( currCoroutine == null )
		{
			url = aUrl;
			onResponseCB = aCallback;
			onErrorCB = aErrorCB;
			elapsedTime = 0f;
			
			currCoroutine = processSend();
			StartCoroutine( currCoroutine );
		}
		else
		{
			// A send made while another is running is dropped, and neither of its callbacks is
			// ever called.
			Utils.logWarning( "there is a coroutine processing..." );
		}
	}

	void Update()
	{
		elapsedTime += Time.deltaTime;
		if( elapsedTime > TIMEOUT && bConnecting )
		{
			Utils.logWarning( "connection timeout! url: "+ url );
			// Copied first because reset clears onErrorCB.
			OnErrorDelegate errorCB = onErrorCB;
			reset();
			if( errorCB != null )
			{
				errorCB("timeout!");
			}
		}
	}

	void reset()
	{
		if( currCoroutine != null )
		{
			StopCoroutine( currCoroutine );
			currCoroutine = null;
		}
		onResponseCB = null;
		onErrorCB = null;

		elapsedTime = 0f;
		bConnecting = false;
	}

	IEnumerator processSend()
	{
		bConnecting = true;

		// A yield return on a WWW resumes only after the download finishes or fails.
		WWW www = new WWW(url);
		yield return www; // wait for downloading

		OnErrorDelegate errorCB = onErrorCB;
		OnResponseDelegate responseCB = onResponseCB;
		// Clears both callbacks and the coroutine slot before they run, so a send from a callback is accepted.
		reset();

		if( www.error != null )
		{
			Utils.logWarning( "there is an error: "+ www.error );
			if( errorCB != null )
			{
				errorCB( www.error );
			}
		}
		else
		{
			Utils.log("http response: "+ www.text);
			if( responseCB != null )
			{
				responseCB( www.text );
			}
		}
	}
}
