using UnityEngine;

public class AttackHit : MonoBehaviour
{
    public int damage;

    public GameObject death_fx; //The particle fx to instantiate when the AttackHit collides with a character

    public string faction_tag; //which faction (evil, good, etc) this hit belongs to. Characters in the same faction can't damage each other
    
    // Use this for initialization
    public void Awake()
    {
        // Spawners set damage again right after Instantiate, and Instantiate runs Awake first, so
        // this 1 only stays when nothing assigns a value.
        damage = 1;
    }

    //For telling when we hit things
    public void OnTriggerEnter2D(Collider2D other)
    {
        Character hit_char = null;

        if (other.tag == "Player") //If we hit the Player
        {
            // Foe derives from Character, so both branches fill the same reference. hit_char is
            // used without a null check, so anything tagged Player or Foe must carry that
            // component.
            hit_char = other.gameObject.GetComponent("Character") as Character; //Get the script instance of the player from what we collided with
        }
        else if (other.tag == "Foe") //We hit something other than the player
        {
            hit_char = other.gameObject.GetComponent("Foe") as Foe; //Get the script instance of the foe from what we collided with
        }
        else
        {   //We didn't hit either of those things (but we knew we collided with *something*). Stop attempting to parse things.
            return;
        }

        // A same-faction contact does nothing, and this hit object stays alive.
        if (hit_char.faction != faction_tag) //We didn't hit someone on our faction
        {
            hit_char.ChangeHealth(0 - damage, true); //Lower their health
            if (death_fx != null) //Only do the death fx if we've set one to spawn
            {
                Instantiate(death_fx, transform.position, transform.rotation); //Spawn the death particle fx where we are and with the same rotation            
            }
            Destroy(gameObject, 1); //Destroy ourselves after a second so the death effect has time to play out
        }      
    }
}
