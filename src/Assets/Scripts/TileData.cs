using UnityEngine;

//Every tile in the TileMap is an instance of this class
public class TileData : MonoBehaviour
{
    public TileMap tilemap; //Where we can request assets from
    
	public string land_name;
	public string terrain; //Allowed types: desert, forest, mountain, grass, dirt, water
	/// <summary>
	/// In practice harmony is clamped to 0..3, where 3 is DESTROYED.
	/// </summary>
	public int harmony; //-3..-1 is matched to the idea of pollution before -> -3 is darkest in my spritesheets

	protected SpriteRenderer sprite_renderer;
	protected SpriteRenderer structure_sprite_renderer;
	public string structure; //none, tower, gate, goal; allows us to lookup a new StructData prefab on Tilemap later

	public GameObject TilesetConstants;
	public TilesetConstants tsc;
    
    //Assign this via tile map's dynamic loading
    public bool claimed;

	protected readonly int DESTROYED = 3;

	// Use this for initialization
	public void Awake()
	{
        GameObject GC = GameObject.FindGameObjectWithTag("GameController");
        tilemap = GC.GetComponent("TileMap") as TileMap;

		land_name = "Wildlands";
		harmony = 0;

		sprite_renderer = GetComponent("SpriteRenderer") as SpriteRenderer; //How we edit our ground sprite
		// Needs a child named Structure that has a SpriteRenderer.
		structure_sprite_renderer = transform.Find("Structure").GetComponent("SpriteRenderer") as SpriteRenderer; //How we edit our structure sprite (empty by default)

		this.TilesetConstants = GameObject.Find("ConstantsHolder");
		tsc = TilesetConstants.GetComponent<TilesetConstants>();       
    }

    public void Claim(bool claim)
    {
        claimed = claim;
    }
    
	//Clean up or pollute the tile by n (0+: Purification, 0-: Pollution) simple diff
	public bool ChangeHarmony(int n) 
	{		
		int old_harmony = harmony;
		
        // With n = 0, nothing changes, no sprite is touched, and the method returns false.
        if (n != 0) //0 produces no change in harmony, so don't change anything in that case
        { 
		    // Clamped to 0..DESTROYED. For example, harmony 2 with n = +5 gives 3 (destroyed), and
		    // harmony 1 with n = -4 gives 0.
		    harmony = Mathf.Min(DESTROYED, Mathf.Max(0, harmony+n)); //Prevent going above bounds; FOR NOW, use the 0..3 for pollution instead of the -3..3 for both sides
		    // The structure sprite is hidden only while the tile is destroyed.
		    structure_sprite_renderer.enabled = (harmony != DESTROYED); //It's not destroyed
		
            Sprite new_sprite = null;

		    // In this branch new_sprite stays null, so the ground sprite is cleared below.
		    if (harmony == DESTROYED) //Become a tileset-encoded ocean level tile
		    {
			    sprite_renderer.enabled = false; //Ruin it and prevent movement over it
			    // This runs on every nonzero change that leaves harmony at 3, including when it
			    // was already 3.
			    if (structure == "gate") tilemap.NotifyGateWasDestroyed(); //Let the tilemap know, otherwise you die (if you're the hero)
		    }
		    else
		    {
                sprite_renderer.enabled = true; //Not destroyed
			    //Make us look corrupted

			    if (terrain == "desert")
			    {
				    if (harmony == 0) new_sprite = tsc.desert;
				    else if (harmony == 1) new_sprite = tsc.desert1;
				    else if (harmony == 2) new_sprite = tsc.desert2;
			    }
			    else if (terrain == "dirt")
			    {
				    if (harmony == 0) new_sprite = tsc.dirt;
				    else if (harmony == 1) new_sprite = tsc.dirt1;
				    else if (harmony == 2) new_sprite = tsc.dirt2;
			    }
			    else if (terrain == "forest")
			    {
				    if (harmony == 0) new_sprite = tsc.forest;
				    else if (harmony == 1) new_sprite = tsc.forest1;
				    else if (harmony == 2) new_sprite = tsc.forest2;
			    }
			    else if (terrain == "grass")
			    {
				    if (harmony == 0) new_sprite = tsc.grass;
				    else if (harmony == 1) new_sprite = tsc.grass1;
				    else if (harmony == 2) new_sprite = tsc.grass2;
			    }
			    else if (terrain == "mountain")
			    {
				    if (harmony == 0) new_sprite = tsc.mountain;
				    else if (harmony == 1) new_sprite = tsc.mountain1;
				    else if (harmony == 2) new_sprite = tsc.mountain2;
			    }
			    else if (terrain == "water")
			    {
				    if (harmony == 0) new_sprite = tsc.water;
				    else if (harmony == 1) new_sprite = tsc.water1;
				    else if (harmony == 2) new_sprite = tsc.water2;
			    }
			    else
			    {
				    Debug.LogError("Invalid terrain!");
			    }

			    if (new_sprite == null)
			    {
				    Debug.LogError("Somehow getting out-of-bounds Harmony ratings.");
			    }
		    }

		    // Assigned in both branches. The value is null when the tile is destroyed or the
		    // terrain is unknown.
		    sprite_renderer.sprite = new_sprite; //Houses both new and old sprites
        }	
		// True only if the clamped value moved. For example, at 3 with n = +1 this returns false.
		return (harmony != old_harmony); //Did we make a change or not, externally determined.	
	}	

	public void Update()
	{
	}
}
