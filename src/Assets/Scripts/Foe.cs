using UnityEngine;

public class Foe : Character 
{      
    //Must be overridden by all sub-types to connect to the correct tile-map and set the correct initial animation frame
    //Do NOT place anything in here that should vary between player and characters!
    public override void Awake() 
    { //Called when the object wakes up - MUST REMAIN PUBLIC!
    	hero = (Character) GameObject.Find("Fox").GetComponent("Character");
        //Initialize NPC specific stuff
        coords = new int[]{10, 10}; //Otherwise, we'd be at 0, 0 and try to destroy the player!
        
        //Connect to Tilemap
        GameObject GC = GameObject.FindGameObjectWithTag("GameController");
        tilemap = GC.GetComponent("TileMap") as TileMap;
	
	    //Initialize game character stats
        health = 3; //Start with almost full health
        health_max = 4;
        dreams = 1; //Give a modest bonus to the player's dreams when slain
        
        //Activate animation
        animator = GetComponent<Animator>(); //To change the animation later
        animator.speed = 0.3f;
        
        attack_power_melee = 1; //Our attack is a bit weaker
        
        cooldown_time_melee = 0.25f;
        cooldown_time_melee_remaining = 0;
		
		faction = "evil";

        //Character.hero needs to be populated. Using transforms will reset the props...
        hero = (Character) GameObject.Find("Fox").GetComponent("Character");
    }

    //Get off of Tilemap
    public override void Die(bool slain_by_hero)
    {
        //Give kill credit and spawn death fx
        if (slain_by_hero) Instantiate(fx_die, transform.position, transform.rotation); //Dramatic
        else Instantiate(fx_silent_vanish, transform.position, transform.rotation); //Uneventful
        // Only a hero kill credits dreams, so hero must be set before a foe can die that way.
        if (slain_by_hero) hero.ChangeDreams(dreams); //NPC's let all the dreams go to heaven (or anywhere). Only heroes absorb stuff (willpower implies power, it's self-reinforcing)

        //Remove us from the map
        tilemap.NotifyOfCreatureDeath(coords);
        Destroy(gameObject);  
    }
    
    //Health management, including change (call die if necessary)
    public override bool ChangeHealth(int n, bool caused_by_hero)
    {
        // n is negative for damage and positive for healing.
        Debug.Log("Foe took damage: " + n);
        int old_health = health;
        health = Mathf.Min(health_max, Mathf.Max(0, health+n));   //prevents going over max or under
        // Unlike Character, a foe plays no heal fx or sound.
        if (health > old_health) //We gained health
        {
        }
        else if (health < old_health) //We took damage
        {
            SpawnPopupMessage((old_health-health)+"");  //Damage amount
        }
        // caused_by_hero is forwarded, so only hero kills give the dramatic fx and dream credit.
        if (health == 0)
        {
            this.Die(caused_by_hero);
            return false;
        }
        // Always true here, because 0 was handled above.
        return (health>0);
    }
}
