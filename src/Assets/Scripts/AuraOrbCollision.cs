/*
 * Removes the orb when its trigger meets a Gate or Foe, reporting to the GameController's TileMap
 * first; only a Gate also reports a gate hit.
 */
using UnityEngine;

public class AuraOrbCollision : MonoBehaviour
{		
    public TileMap tilemap;
	// Use this for initialization
	public void Awake()
	{	
        // Requires a GameController-tagged object carrying a TileMap.
        GameObject GC = GameObject.FindGameObjectWithTag("GameController");
        tilemap = GC.GetComponent("TileMap") as TileMap;        
	}
	
	//For telling when we hit things
	public void OnTriggerEnter2D(Collider2D other) 
    {
 		if(other.tag == "Gate")
        {
            tilemap.NotifyGateWasHit();
            tilemap.NotifyOrbDestroyed();
            Destroy(gameObject);
        }      
        else if (other.tag == "Foe")
        {
            tilemap.NotifyOrbDestroyed();
            Destroy(gameObject);
        }
        
	}       
}
