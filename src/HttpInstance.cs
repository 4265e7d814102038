/*
 * Runs HTTP requests and file downloads as coroutines on a persistent singleton component attached
 * to the shared "Instances" object. Each public method starts a private static coroutine, which
 * runs a WebAsync coroutine on the singleton and captures the string it reports. That string is
 * passed, unparsed, to the caller's result action. Callers get results only through these
 * callbacks, and stopping this component's coroutines aborts every pending request.
 */
using UnityEngine;
using System.Collections;
using System;

public class HttpInstance : MonoBehaviour {

    private static HttpInstance _instance;

    public static HttpInstance Instance {
        get {
            if (_instance == null) {
                _instance = MakeHttpInstance();
            }
            return _instance;
        }
    }

    // To check to device is connect to internet
    public bool CheckForInternetConnection() {
        // Runs synchronously, so the caller waits until the request opens or throws. Any exception
        // counts as offline, and both objects are disposed in finally whichever way it ends.
        System.Net.WebClient webClient = null;
        System.IO.Stream httpStream = null;
        try {
            webClient = new System.Net.WebClient();
            httpStream = webClient.OpenRead("http://www.google.com");
            return true;
        } catch {
            return false;
        } finally {
            if (webClient != null)
                webClient.Dispose();

            if (httpStream != null)
                httpStream.Dispose();
        }
    }

    private static HttpInstance MakeHttpInstance() {
        GameObject go = GameObject.Find("Instances");
        if (go == null) {
            go = new GameObject("Instances");
        }
        // DontDestroyOnLoad is applied whether the object was found or created, so it persists
        // across scenes either way.
        DontDestroyOnLoad(go);
        return go.AddComponent<HttpInstance>();
    }
	
	private static IEnumerator CheckAvailabilityNow(System.Action<bool> result) {
        bool foundURL = false;
        String checkThisURL = "http://www.availability-check.example";
		
		// CheckForMissingURL reports true when the address is missing, so the value is inverted to
		// mean reachable.
		yield return Instance.StartCoroutine(WebAsync.CheckForMissingURL(checkThisURL, (value) => {foundURL = !value;}));
		
		result(foundURL);
    }

	private static IEnumerator HttpGet( string str, bool newVersion, bool isSsl, System.Action<string> result) {
        String webResult = string.Empty;
		for(int i=0; i<1; ++i) {
			yield return Instance.StartCoroutine( WebAsync.GetHttp( str, newVersion, isSsl, (value)=>{webResult = value;}) );
			// Both "error" and an empty string count as failure; with a loop bound of 1 only one
			// attempt is made, and a failed one still waits one second before the result is
			// reported.
			if(webResult != "error" && webResult != string.Empty) {
				break;
			}
			yield return new WaitForSeconds( 1f );
		}

        result( webResult );    // result 처리해주는 곳에서 파싱&&UI업데이트 해줘야됨
    }

    private static IEnumerator HttpDel( string str, bool isSsl, System.Action<string> result) {
        String webResult = string.Empty;
		yield return Instance.StartCoroutine( WebAsync.DelHttp( str, isSsl, (value)=>{webResult = value;}) );
		
        result( webResult );    // result 처리해주는 곳에서 파싱&&UI업데이트 해줘야됨
    }

    private static IEnumerator HttpPut( string str, string param, bool isSsl, System.Action<string> result, bool loadingbar) {
        String webResult = string.Empty;
		yield return Instance.StartCoroutine( WebAsync.PutHttp( str, param, isSsl, (value)=>{webResult = value;}) );
		
        result( webResult );    // result 처리해주는 곳에서 파싱&&UI업데이트 해줘야됨
    }

    private static IEnumerator HttpPost( string str, string param, string contentType, bool isSsl, System.Action<string> result, bool loadingbar) {
        String webResult = string.Empty;
		yield return Instance.StartCoroutine( WebAsync.PostHttp( str, param, contentType, isSsl, (value)=>{webResult = value;}) );
		
        result( webResult );    // result 처리해주는 곳에서 파싱&&UI업데이트 해줘야됨
    }

    private static IEnumerator DownloadFile( DownloadInfo downInfo, System.Action<string> result) {
		String webResult = string.Empty;
		// Up to five attempts, stopping at the first "SUCCESS". Each failed attempt, the last
		// included, is followed by a one-second wait, so a total failure reports after five tries
		// and about five seconds of waiting plus request time.
		for(int i=0; i<5; ++i) {
			yield return Instance.StartCoroutine( WebAsync.Download( downInfo, (value)=>{webResult = value;}) );
			if(webResult == "SUCCESS") {
				break;
			}
			yield return new WaitForSeconds( 1 );
		}
		// Reports the last attempt's value, which Downloader compares with its DOWNLOAD_SUCCESS
		// constant.
		result(webResult);
    }
	
	public void CheckNet( System.Action<bool> result ) {
        StartCoroutine( CheckAvailabilityNow( result ) );
    }
	
    public void GetHttpContent( string str, bool isSsl, System.Action<string> result) {
        GetHttpContent(str, false, isSsl, result);
    }

    public void GetHttpContent( string str, bool newVersion, bool isSsl, System.Action<string> result) {
        StartCoroutine(HttpGet( str, newVersion, isSsl, result ));
    }

    public void GetDelContent( string str, bool isSsl, System.Action<string> result) {
        StartCoroutine(HttpDel( str, isSsl, result ));
    }

    public void GetPutHttpContent( string str, string param, bool isSsl, bool loadingbar, System.Action<string> result ) {
        StartCoroutine( HttpPut( str, param, isSsl, result, loadingbar ) );
    }

    public void GetPostHttpContent( string str, string param, string contentType, bool isSsl, bool loadingbar, System.Action<string> result ) {
        StartCoroutine( HttpPost( str, param, contentType, isSsl, result, loadingbar ) );
    }

    public void GetPostHttpContent( string str, string param, bool isSsl, bool loadingbar, System.Action<string> result ) {
        // This overload has no content type and passes an empty string to WebAsync.PostHttp.
        StartCoroutine( HttpPost( str, param, string.Empty, isSsl, result, loadingbar ) );
    }
	
	public void Download( DownloadInfo downInfo, System.Action<string> result ) {
        StartCoroutine( DownloadFile( downInfo, result ) );
    }
}
