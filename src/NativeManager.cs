/*
 * Receives string-argument calls and forwards them to the scene's MainManager, IntroManager or
 * ApiLoader, or to ExternalInterface. Instance returns the one component in the scene, creating an
 * empty GameObject that holds it when none exists. PurchaseRestore checks the managers for null;
 * the other forwarding methods call them directly.
 */
using UnityEngine;

public class NativeManager : MonoBehaviour
{
	public MainManager mainManager;
	public IntroManager introManager;
    private static NativeManager _instance;
	public ApiLoader apiLoader;
	
	/// <summary>
	/// Finds an existing component before creating one. A created component starts with
	/// mainManager, introManager and apiLoader all null.
	/// </summary>
	public static NativeManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType(typeof(NativeManager)) as NativeManager;

                if(_instance == null)
                {
                    GameObject container = new GameObject ("NativeManager");
					_instance = container.AddComponent<NativeManager> ();
                }
            }
 
            return _instance;
        }
    }

	public void CommunicationTest(string s)
	{
		Util.Log("CommunicationTest Success!! "+s);
	}

	void OnSuccessPayment( string receipt )
	{
	}
	
	void RegPushServer(string regId)
	{
		mainManager.RegisterPush(regId);
	}

	void KakaoReturn(string s)
	{
	}

	public void PurchaseRestore(string receipt)
	{
		// An empty receipt means nothing to restore: the intro moves to its next scene, and the
		// main screen shows a toast.
		if(receipt == string.Empty)
		{
			if(introManager != null)
			{
				introManager.NextScene();
			}

			if(mainManager != null)
			{
				ExternalInterface.Instance.ShowToast("구매한 콘텐츠가 없습니다.");
			}
			
		}
		else
		{
			// A non-empty receipt is read as a JSON array. Each element's "receipt" field goes to
			// whichever managers are set, and then the main screen shows a completion toast.
			JSONObject json = new JSONObject(receipt);
			foreach (JSONObject dt in json.list)
			{
				if(introManager != null)
				{
					introManager.PurchaseRestore(dt.GetField("receipt"));
				}
				
				if(mainManager != null)
				{
					mainManager.PurchaseRestore(dt.GetField("receipt"));
				}
			}
					
			if(mainManager != null)
			{
				ExternalInterface.Instance.ShowToast("구매복원이 완료되었습니다. 콘텐츠를 재다운로드하여 이용하시길 바랍니다.");
			}
		}

	}

	public void PurchaseSuccess(string receipt)
	{
		mainManager.PurchaseSuccess(receipt);
	}

	public void EndContentsPlay(string s)
	{
		mainManager.EndContentsPlay();
	}

	public void DialogYes()
	{
		mainManager.DialogYes();
	}

	public void ContinueApp()
	{
		apiLoader.ContinueApp();
	}

	public void GoMarket()
	{
		ExternalInterface.Instance.GoMarketLink(AppData.Instance.appDetail.GetLinkInfos());
	}
	

}
