/*
 * Discount package popup that reports itself as not removable. It shows a preset background, then
 * one frame later fills both price labels from product 4271. Buying or ForceClose unloads the
 * background asset before the base close. A plain Close force-closes only when the app is
 * featured; otherwise it passes itself to the manager's special benefit popup.
 */
using UnityEngine;
using System.Collections;

public class ThirdDcEventPopup : CommonPopup, ForceClosePopup {
    public UILabel packagePrice;
    public UILabel packageDcPrice;
    private Products products;

    public void SetInfos(PopupManager manager){
        isRemovablePopup = false;
        SetPopupManager(manager, packagePrice.font.material.mainTexture);
        StartCoroutine(SetInfos());
    }
    
    IEnumerator SetInfos(){
        background.mainTexture = ResourceLoader.GetSubjectWordDC();
        background.MakePixelPerfect();
        background.alpha = 1;
        
        yield return null;
        
        // Runs one frame after the background is set, so the labels are filled a frame later.
        products = InstanceDB.Instance.GetProducts(4271);
        packagePrice.text = Util.GetUIPrice(products.OffPrice);
        packageDcPrice.text = Util.GetUIPrice(products.DcPrice);
    }
    
    void PackagePurchase(){
        Purchase(products.GetDcIAPInfo());
    }
    
    void Purchase(string inAppId){
        manager.Purchase(inAppId);
        ForceClose();
    }
    
    public override void Close(){
        if(AppData.Instance.Featured){
            ForceClose();
        }else{
            manager.OpenSpecialBenefitPopup(this);
        }
    }
    
    public void ForceClose(){
        Resources.UnloadAsset(background.mainTexture);
        base.Close();
    }
}
