/*
 * Spawns a copy of the popup prefab at this object's viewport position, raised 0.1, showing the
 * given text.
 */
using UnityEngine;

public class SpawnPopUpText : MonoBehaviour
{
    public Transform popup;
    
    public void Spawn(string t)
    {
        Vector3 loc = Camera.main.WorldToViewportPoint(transform.position);
        loc.y = loc.y + 0.1f; //Babysit it onto the player's head
        
        Transform newPopText = (Transform) Instantiate(popup, loc, Quaternion.identity);
        newPopText.guiText.text = t;
    }
}
