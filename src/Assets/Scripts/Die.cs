using UnityEngine;

public class Die : MonoBehaviour
{
    public void Start()
    {        
        // Removes this object 3 seconds after its first frame, so spawned effects clean themselves
        // up.
        Destroy(gameObject, 3);           
    }
    
    //Update is called once per frame
    public void Update()
    {                              
    }
}
