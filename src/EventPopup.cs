/*
 * Shows the app event's image as the background. On OK, opens the event's target as an app link or
 * a URL, depending on linkType, then closes.
 */
using UnityEngine;

public class EventPopup : CommonPopup {

    private AppEvent appEvent;
    
    public void SetInfos(PopupManager manager){
        appEvent = AppData.Instance.appEvent;
        SetPopupManager(manager, null);
        SetBackground(appEvent.image);
    }
    
    void ClickOk(){
        if(appEvent.linkType == "APP"){
            ExternalInterface.Instance.OpenApp(appEvent.GetAppOpenLink());
        }else if(appEvent.linkType == "URL"){
            Util.OpenUrl(appEvent.linkTarget);
        }
        Close();
    }
}
