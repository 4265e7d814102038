/*
 * Static coroutine helpers send HEAD, GET, PUT, POST and DELETE requests or stream a download to a
 * file, then report through a callback. Each one starts BeginGetResponse with a RequestState. It
 * registers ScanTimeoutCallback on that call's wait handle, then yields one frame at a time until
 * RespCallback marks the state as responded. Failures reach the callback as "error", or as "FAIL"
 * for Download. Successful bodies are decoded as UTF-8 from 8192-byte reads. When isSsl is set,
 * the certificate from Util.cert is attached to the request and installed through TrustAllCert as
 * the process-wide ServicePointManager validation callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.IO;
using System.Threading;

public class WebAsync {
	/// <summary>
	/// In seconds. Every request except Download waits TIMEOUT * 1000 = 10000 ms before
	/// ScanTimeoutCallback aborts it.
	/// </summary>
	const int TIMEOUT = 10;		// 10 sec

	/// <summary>
	/// Content-Type values for PostHttp's contentType argument. A "mailto" post always uses
	/// POST_TYPE_WWW.
	/// </summary>
	public const string POST_TYPE_WWW = "application/x-www-form-urlencoded";
	public const string POST_TYPE_JSON = "application/json";
	public const string POST_TYPE_NORMAL = "";

	static void LoadUrl()
	{
	}

	/// <summary>
	/// Sends a HEAD request. It reports true when the failure text contains "404" or
	/// "NameResolutionFailure", and false when a response arrives. Any other error only logs a
	/// warning, and result is then not called at all.
	/// </summary>
	public static IEnumerator CheckForMissingURL(string url, Action<bool> result)
	{
		Uri httpSite   = new Uri(url);
		WebRequest req = WebRequest.Create(httpSite);
		req.Method     = "HEAD";
		RequestState asyncState = new RequestState();
		asyncState.webRequest   = req;

		IAsyncResult asyncResult = req.BeginGetResponse(RespCallback, asyncState);
		// If nothing arrives within TIMEOUT, ScanTimeoutCallback aborts the request, which
		// completes it with an error, so RespCallback sets responded and the loop below can end.
		ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, new WaitOrTimerCallback(ScanTimeoutCallback), asyncState, TIMEOUT * 1000, true);
		
		while(!asyncState.responded) {
			yield return null;
		}

		if(asyncState.errorMessage != null) {
			if(asyncState.errorMessage.Contains("404") || asyncState.errorMessage.Contains("NameResolutionFailure")) {
				result( true );
			} else {
				Debug.LogWarning("[WebAsync] Error trying to verify if URL '" + url + "' exists: " + asyncState.errorMessage);
			}
		} 
		else
		{
			// RespCallback does not keep the response it ends, so the response is fetched from the
			// request and closed here before reporting false.
			asyncState.webRequest.GetResponse().Close();
			result( false );
		}
	}
	
	/// <summary>
	/// A chain with no SslPolicyErrors passes as is. Otherwise the server certificate passes only
	/// when its hash string equals that of the certificate loaded from Util.cert.
	/// </summary>
	private class TrustAllCert {
		private readonly X509Certificate pinned;

		public TrustAllCert(X509Certificate pinned) {
			this.pinned = pinned;
		}

		public bool OnValidationCallback(object sender,X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
			if(errors == System.Net.Security.SslPolicyErrors.None)
				return true;
			return cert != null && pinned != null && cert.GetCertHashString() == pinned.GetCertHashString();
		}
	};


	static string	GetUrl(bool isSsl, string url)
	{
		return GetUrl(false, isSsl, url);
	}

	/// <summary>
	/// The result depends only on url. An address starting with "http" is returned unchanged;
	/// anything else is appended to AppAgent.Domain, so "user/1" becomes AppAgent.Domain +
	/// "user/1". newVersion and isSsl do not change it.
	/// </summary>
	static string	GetUrl(bool newVersion, bool isSsl, string url)
	{
		if(url.StartsWith("http"))
		{
			return url;
		}

		return AppAgent.Domain + url;
	}
	
	/// <summary>
	/// Passes the decoded body to result. It passes "error" instead when the URL cannot be built,
	/// when the request fails or times out, or when reading the body throws.
	/// </summary>
	public static IEnumerator GetHttp(string url, bool newVersion, bool isSsl, Action<string> result)
	{
		StringBuilder sb = new StringBuilder();
		byte[] buf = new byte[8192];
		// One decoder for the whole body keeps a character whose bytes two reads split.
		Decoder utf8 = Encoding.UTF8.GetDecoder();
		// GetMaxCharCount sizes chars for the most characters that one full 8192-byte read can
		// decode to.
		char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buf.Length)];

		HttpWebRequest request = null;

		string fullpath = GetUrl(newVersion, isSsl, url);

		try 
		{
			Uri httpSite   = new Uri(fullpath);
			request = (HttpWebRequest)WebRequest.Create(httpSite);
		} 
		catch(Exception e) 
		{
			Util.Log("abc : " + fullpath +"\n"+ e.ToString());
			result("error");
			yield break;
		}

		Util.Log(fullpath);
		if(isSsl)
		{
			// The bundled certificate is sent as a client certificate and also serves as the pin
			// in TrustAllCert. Assigning the static ServicePointManager callback replaces any
			// earlier one for every request in the process.
			TextAsset certAsset = Util.cert;
			X509Certificate cert = new X509Certificate();
			cert.Import(certAsset.bytes);
			request.ClientCertificates.Add(cert);

			TrustAllCert ValCallback = new TrustAllCert(cert);

			ServicePointManager.ServerCertificateValidationCallback = ValCallback.OnValidationCallback ;
		}
		
		request.Method = "GET";

		RequestState asyncState = new RequestState();
		asyncState.webRequest   = request;
		
		IAsyncResult asyncResult = request.BeginGetResponse(RespCallback, asyncState);

		ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, new WaitOrTimerCallback(ScanTimeoutCallback), asyncState, TIMEOUT * 1000, true);
		
		while(!asyncState.responded) {
			yield return null;
		}
		
		if(asyncState.errorMessage != null) {
			// A 404 or an unresolved host is not logged but still yields "error"; other failures
			// are logged first.
			if(asyncState.errorMessage.Contains("404") || asyncState.errorMessage.Contains("NameResolutionFailure")) {
				
			} else {
				Debug.LogWarning("[WebAsync] Error trying to verify if URL '" + fullpath + "' exists: " + asyncState.errorMessage);
			}
			result("error");
		} else {
			try {
				HttpWebRequest res = (HttpWebRequest)asyncState.webRequest;
				// The body is read synchronously, only after RespCallback found no WebException.
				// Any exception in this block becomes "error".
				HttpWebResponse response = (HttpWebResponse)res.GetResponse();
				Stream resStream = response.GetResponseStream();
				
				string			tempString = null;
				int				count 	   = 0;
				
				do
				{
					// Read returns 0 only at end of stream, which ends the loop. A partial read
					// of, say, 3000 bytes decodes only those 3000 bytes.
					count		= resStream.Read( buf, 0, buf.Length ); 
					
					if( count != 0 ) 
					{ 
						tempString	= new string( chars, 0, utf8.GetChars( buf, 0, count, chars, 0 ) ); 
						sb.Append(tempString );
					}
				}
				while( count > 0);
				
				resStream.Dispose();
				resStream.Close();
				response.Close();

				res.Abort();
				
				result(sb.ToString());
			} catch {
				result("error");
			}
		}
	}

	/// <summary>
	/// Writes param as the request body, then waits and decodes the reply as GetHttp does. Reading
	/// the response here has no try block, so an exception there leaves the coroutine without
	/// calling result.
	/// </summary>
	public static IEnumerator PutHttp(string url, string param, bool isSsl, Action<string> result)
	{
		StringBuilder sb = new StringBuilder();
		byte[] buf = new byte[8192];
		Decoder utf8 = Encoding.UTF8.GetDecoder();
		char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buf.Length)];

		HttpWebRequest request = null;
		try 
		{
			string fullpath = GetUrl(isSsl,url);
			Uri httpSite   = new Uri(fullpath);
			request = (HttpWebRequest)WebRequest.Create(httpSite);
			Util.Log(fullpath);

		} 
		catch(Exception e) 
		{
			Util.Log("abc"+e.ToString());
			result("error");
			yield break;
		}

		if(isSsl)
		{
			TextAsset certAsset = Util.cert;
			X509Certificate cert = new X509Certificate();
			cert.Import(certAsset.bytes);
			request.ClientCertificates.Add(cert);
			
			TrustAllCert ValCallback = new TrustAllCert(cert);
			
			ServicePointManager.ServerCertificateValidationCallback = ValCallback.OnValidationCallback ;
		}
		
		request.Method = "PUT";
		
		RequestState asyncState = new RequestState();
		
		
		// The body must be written and the writer closed before BeginGetResponse asks for the
		// response. GetRequestStream blocks the current frame and is outside the TIMEOUT watch, so
		// an exception from it escapes the coroutine. StreamWriter encodes param as UTF-8.
		StreamWriter sw = new StreamWriter(request.GetRequestStream());
		sw.Write(param);
		sw.Close();
		
		asyncState.webRequest   = request;
		
		IAsyncResult asyncResult = request.BeginGetResponse(RespCallback, asyncState);
		
		ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, new WaitOrTimerCallback(ScanTimeoutCallback), asyncState, TIMEOUT * 1000, true);
		
		while(!asyncState.responded) {
			yield return null;
		}
		
		if(asyncState.errorMessage != null) {
			if(asyncState.errorMessage.Contains("404") || asyncState.errorMessage.Contains("NameResolutionFailure")) {
			} else {
				Debug.LogWarning("[WebAsync] Error trying to verify if URL '" + url + "' exists: " + asyncState.errorMessage);
			}
			result("error");
		} else {

			HttpWebRequest res = (HttpWebRequest)asyncState.webRequest;
			HttpWebResponse response = (HttpWebResponse)res.GetResponse();
			Stream resStream = response.GetResponseStream();
			
			string			tempString = null;
			int				count 	   = 0;
			
			do
			{
				count		= resStream.Read( buf, 0, buf.Length ); 
				
				if( count != 0 ) 
				{ 
					tempString	= new string( chars, 0, utf8.GetChars( buf, 0, count, chars, 0 ) ); 
					sb.Append(tempString );
				}
			}
			while( count > 0);
			
			resStream.Close();
			response.Close();
			Util.Log("this.result(sb.ToString())::"+sb.ToString());
			result(sb.ToString());
		}
	}

	/// <summary>
	/// Posts param with the caller's Content-Type. The url "mailto" is special: the address comes
	/// from ApiUtil.GetApiMail(param), param is cleared so the body is empty, and the content type
	/// is form-urlencoded whatever contentType says.
	/// </summary>
	public static IEnumerator PostHttp(string url, string param, string contentType, bool isSsl, Action<string> result)
	{
		bool isMail = url == "mailto";

		StringBuilder sb = new StringBuilder();
		byte[] buf = new byte[8192];
		Decoder utf8 = Encoding.UTF8.GetDecoder();
		char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buf.Length)];

		HttpWebRequest request = null;
		try 
		{
			string fullpath = GetUrl(isSsl, url);
			if(isMail)
			{
				fullpath = GetUrl(isSsl, ApiUtil.GetApiMail(param));
				param = string.Empty;
			}
			Uri httpSite   = new Uri(fullpath);
			request = (HttpWebRequest)WebRequest.Create(httpSite);
			Util.Log(fullpath);
			
		} 
		catch(Exception e) 
		{
			Util.Log("abc"+e.ToString());
			result("error");
			yield break;
		}
		
		if(isSsl)
		{
			TextAsset certAsset = Util.cert;
			X509Certificate cert = new X509Certificate();
			cert.Import(certAsset.bytes);
			request.ClientCertificates.Add(cert);

			TrustAllCert ValCallback = new TrustAllCert(cert);

			ServicePointManager.ServerCertificateValidationCallback = ValCallback.OnValidationCallback ;
		}
		
		if(isMail)
		{
			request.ContentType = POST_TYPE_WWW;
		}
		else
		{
			request.ContentType = contentType;
		}
		request.Method = "POST";
		
		RequestState asyncState = new RequestState();
		
		
		StreamWriter sw = new StreamWriter(request.GetRequestStream());

		sw.Write(param);
		sw.Close();
		
		asyncState.webRequest   = request;
		
		IAsyncResult asyncResult = request.BeginGetResponse(RespCallback, asyncState);
		
		ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, new WaitOrTimerCallback(ScanTimeoutCallback), asyncState, TIMEOUT * 1000, true);

		while(!asyncState.responded) {
			yield return null;
		}
		
		if(asyncState.errorMessage != null) {
			if(asyncState.errorMessage.Contains("404") || asyncState.errorMessage.Contains("NameResolutionFailure")) {

			} else {
				Debug.LogWarning("[WebAsync] Error trying to verify if URL '" + url + "' exists: " + asyncState.errorMessage);
			}
			result("error");

		} else {
			
			HttpWebRequest res = (HttpWebRequest)asyncState.webRequest;
			HttpWebResponse response = (HttpWebResponse)res.GetResponse();
			Stream resStream = response.GetResponseStream();
			
			string			tempString = null;
			int				count 	   = 0;
			
			
			
			do
			{
				count		= resStream.Read( buf, 0, buf.Length ); 
				
				if( count != 0 ) 
				{ 
					tempString	= new string( chars, 0, utf8.GetChars( buf, 0, count, chars, 0 ) ); 
					sb.Append(tempString );
				}
			}
			while( count > 0);
			
			resStream.Close();
			response.Close();
			Util.Log("this.result(sb.ToString())::"+sb.ToString());
			result(sb.ToString());
		}
	}

	/// <summary>
	/// Sends a body-less DELETE. On failure it calls result("error") before logging; on success it
	/// reads and decodes the body as PutHttp does.
	/// </summary>
	public static IEnumerator DelHttp(string url, bool isSsl, Action<string> result)
	{
		StringBuilder sb = new StringBuilder();
		byte[] buf = new byte[8192];
		Decoder utf8 = Encoding.UTF8.GetDecoder();
		char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buf.Length)];

		HttpWebRequest request = null;

		try 
		{
			string fullpath = GetUrl(isSsl, url);
			Uri httpSite   = new Uri(fullpath);
			request = (HttpWebRequest)WebRequest.Create(httpSite);
		} 
		catch(Exception e) 
		{
			Util.Log("abc"+e.ToString());
			result("error");
			yield break;
		}
		
		if(isSsl)
		{
			TextAsset certAsset = Util.cert;
			X509Certificate cert = new X509Certificate();
			cert.Import(certAsset.bytes);
			request.ClientCertificates.Add(cert);
			
			TrustAllCert ValCallback = new TrustAllCert(cert);
			
			ServicePointManager.ServerCertificateValidationCallback = ValCallback.OnValidationCallback ;
		}
		
		request.Method = "DELETE";
		
		RequestState asyncState = new RequestState();
		asyncState.webRequest   = request;
		
		IAsyncResult asyncResult = request.BeginGetResponse(RespCallback, asyncState);
		
		ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, new WaitOrTimerCallback(ScanTimeoutCallback), asyncState, TIMEOUT * 1000, true);
		
		while(!asyncState.responded) {
			yield return null;
		}
		
		if(asyncState.errorMessage != null) {
			result("error");
			if(asyncState.errorMessage.Contains("404") || asyncState.errorMessage.Contains("NameResolutionFailure")) {
				
			} else {
				Debug.LogWarning("[WebAsync] Error trying to verify if URL '" + url + "' exists: " + asyncState.errorMessage);
			}

			
		} else {
			
			HttpWebRequest res = (HttpWebRequest)asyncState.webRequest;
			HttpWebResponse response = (HttpWebResponse)res.GetResponse();
			Stream resStream = response.GetResponseStream();
			
			string			tempString = null;
			int				count 	   = 0;
			
			do
			{
				count		= resStream.Read( buf, 0, buf.Length ); 
				
				if( count != 0 ) 
				{ 
					tempString	= new string( chars, 0, utf8.GetChars( buf, 0, count, chars, 0 ) ); 
					sb.Append(tempString );
				}
			}
			while( count > 0);
			
			resStream.Close();
			response.Close();
			Util.Log("this.result(sb.ToString())::"+sb.ToString());
			result(sb.ToString());
		}
	}

	/// <summary>
	/// Writes the resource at WebPath to the file at DownPath, one 262144-byte read per frame. It
	/// updates the optional Progress slider and StatusInfo text as it goes, and finally reports
	/// "SUCCESS" or "FAIL".
	/// </summary>
	public static IEnumerator Download(DownloadInfo downInfo, Action<string> result)
	{
		yield return null;
		string path = downInfo.WebPath;
		string filePath = downInfo.DownPath;
		
		HttpWebRequest request = null;
		try {
			// request
			request = (HttpWebRequest)WebRequest.Create(path);
			// With HttpWebRequest's default Timeout of 100000 ms, this leaves 2000 ms. That value
			// is also the wait given to ScanTimeoutCallback below.
			request.Timeout /= 50;
		} catch {
			// result gets "FAIL" and the exception is still thrown, so the coroutine also ends
			// with an error for whoever runs it.
			result("FAIL");
			throw new Exception("HttpWebRequest exception!! " + path);
		}
		
		RequestState asyncState = new RequestState();
		asyncState.webRequest   = request;
		
		IAsyncResult asyncResult = request.BeginGetResponse(RespCallback, asyncState);
		ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, new WaitOrTimerCallback(ScanTimeoutCallback), asyncState, request.Timeout, true);
		
		while(!asyncState.responded) {
			yield return null;
		}
		
		// A failed or timed-out response ends here with "FAIL", before the file at DownPath is
		// opened.
		if(asyncState.errorMessage != null) {
			result("FAIL");
			yield break;
		}
		
		HttpWebResponse response = null;
		try {
			// response
			response = (HttpWebResponse)request.GetResponse();
		} catch {
			result("FAIL");
			throw new Exception("HttpWebResponse exception!! " + path);
		}
		
		Stream resStream = response.GetResponseStream();
		int	count 		 = 0;
		float total 	 = 0;
		bool failed		 = false;
		byte[] buf 		 = new byte[262144];
		// FileMode.Create truncates any existing file, so a download that fails partway leaves
		// only the bytes written before the failure.
		using( FileStream file = new FileStream(filePath, FileMode.Create) )
		{
			do {
				try{
					count		= resStream.Read( buf, 0, buf.Length ); 
					file.Write(buf, 0, count);
					
					total += count;
					// Example: after 786432 of 1048576 bytes, status is 0.75 and the text shows
					// "75 %". When ContentLength is 0 or unknown (-1), the ratio stays 0.
					float status = response.ContentLength > 0 ? total / response.ContentLength : 0;

					if(downInfo.Progress != null)
						downInfo.Progress.value = status;

					if(downInfo.StatusInfo != null)
						downInfo.StatusInfo.text = (int)(status * 100) + " %";				
				}catch(Exception e){
					Util.LogError(e.StackTrace);	
					// A read that throws (the connection dropped) or a write that does ends the download as failed.
					failed = true;
					count = 0;
				}

				// Yielding after each chunk spreads the reads over frames, so the progress UI can
				// redraw between them.
				yield return null;
			}
			while( count != 0);

	
			// Errors while closing are only logged and do not change the reported result.
			try{

				buf = null;
				resStream.Dispose();
				resStream.Close();
				response.Close();
				file.Close();

			}catch(Exception e){
				Util.LogError(e.StackTrace);
			}
		}
		
		yield return null;
		result(failed ? "FAIL" : "SUCCESS");
	}
	
	/// <summary>
	/// Async Response.
	/// </summary>
	/// 
	private static void RespCallback(IAsyncResult asyncResult)
	{
		// Runs on a thread pool thread and only records the error message; the coroutine reads it
		// once responded is true.
		RequestState myRequestState = (RequestState)asyncResult.AsyncState;
		WebRequest webRequest = myRequestState.webRequest;
		//    if not timed out this will succeed else will ObjectDisposedException
		try
		{
			webRequest.EndGetResponse(asyncResult);
		}
		catch (WebException e) {
			// Only WebException is caught. Its Message is the text the callers search for "404" or
			// "NameResolutionFailure". An abort by ScanTimeoutCallback also ends EndGetResponse
			// with a WebException.
			myRequestState.errorMessage = e.Message;
		}
		myRequestState.responded = true;
	}
	
	/// <summary>
	/// Async Script check timeout
	/// </summary>
	/// <param name="state"></param>
	/// <param name="timedOut"></param>
	private static void ScanTimeoutCallback(object state, bool timedOut)
	{
		// With executeOnlyOnce set, this runs once per registration. timedOut is true when the
		// wait handle was not signaled in time; the request is then aborted, so RespCallback runs
		// with an error and releases the waiting coroutine.
		if (timedOut) {
			RequestState reqState = (RequestState)state;
			if (reqState != null) {
				reqState.webRequest.Abort();
			}
		}
		else {
			RegisteredWaitHandle rwh = state as RegisteredWaitHandle;
			if (rwh != null) {
				rwh.Unregister(null);
			}
		}
	}
}
