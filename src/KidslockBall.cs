/*
 * Press-and-hold unlock ball. Pressing starts a coroutine that, if the manager accepts this ball
 * type, sets the count to 1, 2 and 3 one second apart and then calls Success. Releasing resets the
 * count to 0.
 */
using UnityEngine;
using System.Collections;

public class KidslockBall : MonoBehaviour {
    public KidslockBallType ballType;
    private KidslockManager manager;
    
    public void SetManager(KidslockManager manager){
        this.manager = manager;
    }
    
    public void OnPress(bool b){
        if(b){
            // Started by name so that StopCoroutine("PressBall") on release can cancel it.
            StartCoroutine("PressBall");
        }else{
            manager.SetCount(0);
            StopCoroutine("PressBall");
        }
    }

    IEnumerator PressBall(){
        if(!manager.Unlock(ballType)){
            yield break;
        }
        manager.SetCount(1);
        yield return new WaitForSeconds(1);
        manager.SetCount(2);
        yield return new WaitForSeconds(1);
        manager.SetCount(3);
        yield return new WaitForSeconds(1);
        manager.Success();
    }
}
