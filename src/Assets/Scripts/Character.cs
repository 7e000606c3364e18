using UnityEngine;

public class Character : MonoBehaviour
{
    public TileMap tilemap;

    public string my_name;

    /// <summary>
    /// Tile x and y indices. Attack uses them directly as world x and y.
    /// </summary>
    public int[] coords; //ALWAYS check this against tilemap's notion of its existence; Tilemap is authoritative

    public int health; //Current health
    public int health_max; //Maximum health (can be increased via items (say), which defaults to using tilemap's knowledge

    public int dreams; //How many dreamstars a character will be worth when eliminated by the PLAYER; converted to Ki by tilemap, added to hero's ki

    public int score; //For the demo, we just want to show a score; during the game, we'll use ki

    public Animator animator;
    public GameObject fx_heal, fx_fireball, fx_melee; //Sub-types can easily update this if they need different fx

    public AudioClip sound_lowhealth;

    public int attack_power_melee;
    public int shooting_force;

    public float cooldown_time_melee;
    public float cooldown_time_melee_remaining;

    public Character hero; //Sometimes NPC's need to know where an instance of a Character is

    public Transform popup;
    
    public GameObject fx_die; //What particle effects to play when this Character dies
    public GameObject fx_silent_vanish; //What particle effects to show when this Character despawns without getting killed -- typically the player moving away and out of view

    public string faction;
    public bool charging;
    public float charge_level;

    public bool casting_orb; //You cannot start another spell orb when casting_orb is true
    public GameObject aura_instance;
    public GameObject charge_orb_instance;
    
    //Must be overridden by all sub-types to connect to the correct tile-map and set the correct initial animation frame
    //Do NOT place anything in here that should vary between player and characters!
    public virtual void Awake()
    { //Called when the object wakes up - MUST REMAIN PUBLIC!
        //Connect to Tilemap
        GameObject GC = GameObject.FindGameObjectWithTag("GameController");
        tilemap = GC.GetComponent("TileMap") as TileMap;
	    
        my_name = "Amagi";

        //Initialize game character stats
        coords = new int[2];
        health = 4; //Start with full health
        health_max = 4;
        dreams = 0; //Don't add anything to Ki when you kill a player (who doesn't have this)
        score = 0;

        //Activate animation
        animator = GetComponent<Animator>();
        animator.speed = 0.3f; //Fox breathes slowly

        attack_power_melee = 2;
        shooting_force = 500;

        cooldown_time_melee = 0.25f;
        cooldown_time_melee_remaining = 0;
        
        faction = "good";
        charging = false;
        charge_level = 0;
        casting_orb = false;
    }

    //Update is called once per frame
    public void Update()
    {
        // Counts down each frame and is clamped so it never goes below 0.
        cooldown_time_melee_remaining = Mathf.Max(0, cooldown_time_melee_remaining - Time.deltaTime);              
    }

    //Turn the character to face a specific direction (procedural animation)
    public void SetFacing(int direction)
    {
        animator.SetInteger("direction", direction);
    }

    //Immediately destroys the aura, without casting
    public void DestroyAura()
    {
        if (aura_instance)
        {
            Destroy(aura_instance);
        }
    }
    
    //Make us attack
    public void Attack()
    {  
        // This local shadows the hero field and is always this character, so DestroyAura below
        // acts on ourselves.
        Character hero = this; //Fixes some Null Reference Exceptions; related to prefabs causing problems...
        // Direction codes are 0 right, 1 up, 2 left, 3 down. Any other value leaves attack_spot at
        // the world origin.
        int dir = animator.GetInteger("direction"); //Where are we facing?
    
        //Where will the attack occur?
        Vector3 attack_spot = new Vector3();
        if (dir == 0)
        { //right
            // For example, coords (4, 7) facing right puts the hit at (5, 7).
            attack_spot = new Vector3(coords[0]+1, coords[1], transform.position.z);
        }     
        else if (dir == 1)
        { //up
            attack_spot = new Vector3(coords[0], coords[1]+1, transform.position.z);
        }
        else if (dir == 2)
        { //left
            attack_spot = new Vector3(coords[0]-1, coords[1], transform.position.z);
        }
        else if (dir == 3)
        { //down
            attack_spot = new Vector3(coords[0], coords[1]-1, transform.position.z);
        }
        //Spawn the attack objects
        GameObject attack = (GameObject)Instantiate(fx_melee, attack_spot, transform.rotation);
        // The fx_melee prefab must carry AttackHit. Its damage and faction are set here, after its
        // Awake has reset damage to 1.
        AttackHit hitter = attack.GetComponent("AttackHit") as AttackHit;
        hitter.damage = attack_power_melee;
        hitter.faction_tag = faction; //Only things in a different faction can be damaged
        // Attacking cancels any charge in progress.
        charging = false;      
        charge_level = 0;        
        hero.DestroyAura(); //Get rid of and charge up s'needed
    }
    
    //Stops casting the sp;ell orb. Typically because we moved.
    public void StopSpellOrb()
    {
        Debug.Log("StopSpellOrb");
        if (charge_orb_instance) //We were charging the orb...
        {
            Destroy(charge_orb_instance); //...so get rid of it
        }            
        casting_orb = false;
    }
    
    //Make us appear on a different square
    public void SetCoords(int[] new_coords)
    {
        coords = new_coords;
    }

    public void ChangeDreams(int n)
    {
        // Dreams never drop below 0.
        dreams = Mathf.Max(0, dreams+n);
    }
    
    //Show a floating text message above us
    public void SpawnPopupMessage(string s)
    {
        // Popups are placed in viewport space (0..1), so 0.1 lifts the text by a tenth of the
        // screen height.
        Vector3 loc = Camera.main.WorldToViewportPoint(transform.position);
        loc.y = loc.y + 0.1f; //Babysit it onto the player's head

        Transform newPopText = (Transform) Instantiate(popup, loc, Quaternion.identity);
        //Assign text
        newPopText.guiText.text = s;
        
        //Assign color
        newPopText.guiText.color = Color.red;
    }
    
    //Health management, including change (call die if necessary)
    public virtual bool ChangeHealth(int n, bool caused_by_hero)
    {        
        int old_health = health;
        // Clamped to 0..health_max. For example, health 1 with n = -5 gives 0, and health 3 with n
        // = +5 and a max of 4 gives 4.
        health = Mathf.Min(health_max, Mathf.Max(0, health+n));   //prevents going over max or under
        // If clamping leaves health unchanged, for example healing at full health, neither branch
        // runs and no fx or sound plays.
        if (health > old_health) //We gained health
        {
            Instantiate(fx_heal, transform.position, transform.rotation); //Play green heal cross fx
            audio.Play(); //Play the sprite's assigned sound effect
        }
        else if (health < old_health) //We took damage
        {
            SpawnPopupMessage((old_health-health)+"");  //Damage amount
            if (health == 0) Die(false);
            else if (health < 3) audio.PlayOneShot(sound_lowhealth);
        }
        // True while still alive.
        return (health>0);      
    }
    
    //Fire a projectile in the direction we are facing
    public void Shoot()
    {  
        int dir = animator.GetInteger("direction"); 
        Vector2 vector_dir = new Vector2(); //enter the length of the vector after the if's
        if (dir == 0)
        { //right
            vector_dir = new Vector2(shooting_force, 0);
        }
        else if (dir == 1)
        { //up
            vector_dir = new Vector2(0, shooting_force);
        }
        
        // This chain starts a new if, but the direction codes are exclusive, so the result matches
        // the first chain. An unknown code gives zero force.
        if (dir == 2)
        { //left
            vector_dir = new Vector2(0-shooting_force, 0);
        }
        else if (dir == 3)
        { //down
            vector_dir = new Vector2(0, 0-shooting_force);
        }               
        GameObject attack = (GameObject)Instantiate(fx_fireball, transform.position, transform.rotation);
        // The force has magnitude shooting_force (500 by default) along the facing axis.
        attack.rigidbody2D.AddForce(vector_dir);
        AttackHit hitter = attack.GetComponent("AttackHit") as AttackHit;
        // Fireball damage is fixed and ignores attack_power_melee. 5 is above the default
        // health_max of 4, so one hit takes any default character to 0.
        hitter.damage = 5; //fireballs hurt more
        hitter.faction_tag = faction; //Only things in a different faction can be damaged
    }    
    
    //Get off of Tilemap
    public virtual void Die(bool slain_by_hero)
    {
        //Spawn death fx
        Instantiate(fx_die, transform.position, transform.rotation);

        //Remove us from the map
        tilemap.NotifyOfHeroDeath();
        // The aura is a separate object reference, so it is removed explicitly here.
        DestroyAura();
        Destroy(gameObject);
    }

    /// <summary>
    /// Returns a new array {current, max}. LifeMeter reads index 0 and index 1.
    /// </summary>
    public int[] GetHealth()
    {
        return new int[]{health, health_max};
    }
}
