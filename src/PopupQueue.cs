/*
 * Thin first-in, first-out wrapper around a queue of popup actors; Dequeue on an empty queue
 * throws InvalidOperationException, as Queue<T> does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupQueue {

    private Queue<IPopupActor> popupQueue = new Queue<IPopupActor>();
    
    public void Enqueue(IPopupActor popup){
        popupQueue.Enqueue(popup);
    }
    
    public IPopupActor Dequeue(){
        return popupQueue.Dequeue();
    }

    public void Clear(){
        popupQueue.Clear();
    }
}
