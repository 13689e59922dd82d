/*
 * Tracks whether Unity reports this object's renderer as visible to any camera, starting out
 * visible.
 */
using UnityEngine;

[System.Serializable]
public class VisUnvis : MonoBehaviour {
   public bool isVisible;
    public VisUnvis(){
   isVisible=true;    
    }

    public virtual void OnBecameVisible() {
        isVisible=true;        
    }

    public virtual void OnBecameInvisible() {
      isVisible=false;
    }
}
