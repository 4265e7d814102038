/*
 * Builds the request URLs for the app's server calls from AppAgent's market, device id, version
 * and locale, which are read at the moment each URL is made. The domain, ping, A/B test and
 * featured methods return absolute URLs. All other methods return relative paths starting with
 * "v1/" or "coupon/".
 */
using UnityEngine;

public class ApiUtil {
	
	public static string GetApiDomain () {
		// Dev mode uses segment "D", and every other mode uses "C".
		return "http://app-api.example:7010/api/domain/individual/" + (AppAgent.IsDevMode ? "D" : "C") + "/KR";
	}
	
	public static string GetApiPing () {
		return "http://app-api.example:7010/api/ping";
	}
	
	public static string GetABTest () {
		return string.Format("http://app-api.example:7010/abtest/first/{0}/{1}/{2}/{3}", "PororoKor", AppAgent.Market, AppAgent.DeviceId, AppAgent.Version);
	}
	
	public static string GetApiFeatured () {
		return "http://app-api.example:7010/api/" + "PororoKor";
	}
	
	public static string GetApiVersion () {
		return string.Format("v1/tomoapp/{0}/{1}/{2}/{3}?locale={4}",
			"PororoKor",
			AppAgent.Version,
			AppAgent.Market,
			AppAgent.DeviceId,
			AppAgent.Locale
		);
	}
	
	/// <summary>
	/// maxDate goes into the path as a decimal number; ApiLoader passes 0 here and to GetApiPkg.
	/// </summary>
	public static string GetApiProduct (long maxDate) {
		return string.Format("v1/tomoapp/data/product2/{0}/{1}/{2}/{3}?locale={4}",
			"PororoKor",
			AppAgent.Market,
			AppAgent.DeviceId,
			maxDate.ToString(),
			AppAgent.Locale
		);
	}
	
	public static string GetApiPkg (long maxDate) {
		return string.Format("v1/tomoapp/data/pkg2/{0}/{1}/{2}/{3}?locale={4}&ver={5}",
			"PororoKor",
			AppAgent.Market,
			AppAgent.DeviceId,
			maxDate.ToString(),
			AppAgent.Locale,
			AppAgent.Version
		);
	}
	
	public static string GetApiPurchaseCheck (string packageId) {
		return string.Format("v1/tomoapp/purchase/check/{0}/{1}/{2}/{3}",
			"PororoKor",
			AppAgent.Market,
			AppAgent.DeviceId,
			packageId
		);
	}
	
	public static string GetApiPurchasePackage (string packageId) {
		string v3 = string.Empty;
		// Market "G" gets an extra segment, giving "v1/tomoapp/purchase/V3/G/..."; other markets
		// give "v1/tomoapp/purchase/<market>/...". Here the market comes before the app segment,
		// unlike the other paths.
		if (AppAgent.Market == "G") {
			v3 = "V3/";	
		}
		
		return string.Format("v1/tomoapp/purchase/{0}{1}/{2}/{3}/{4}",
			v3,
			AppAgent.Market,
			"PororoKor",
			AppAgent.DeviceId,
			packageId
		);
	}
	
	public static string GetApiMail (string reqBody) {
		// reqBody is appended right after the device id with no separator, so the caller supplies
		// any leading "/" or "?".
		return string.Format("coupon/{0}/{1}{2}", AppAgent.Market, AppAgent.DeviceId, reqBody);
	}
	
	public static string GetApiRegisterPush(string token) {
		return string.Format("v1/push/register/{0}/{1}/{2}/{3}",
			"PororoKor",
			AppAgent.Market,
			AppAgent.DeviceId,
			token	
		);
	}
	
	public static string GetApiUnregisterPush () {
		return string.Format("v1/push/unregister/{0}/{1}",
			"PororoKor",
			AppAgent.DeviceId	
		);
	}
}
