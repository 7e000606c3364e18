/*
 * Builds and runs a small grid game. Start generates a random 13-by-13 terrain grid, smooths it,
 * creates one tile per cell with a harmony value that rises with distance from the centre, and
 * places the hero, the gate and three towns. Update and FixedUpdate turn keys and timers into
 * string messages on a shared list. HandleMessages drains that list each frame, running moves,
 * spells, pause changes and the timed hero and enemy turns. A tile is claimed while a character
 * stands on it, and harmony at DESTROYED blocks movement, drives enemy spreading and lowers the
 * score.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Boo;
using Boo.Lang;
using Random = UnityEngine.Random;

[Serializable]
public class TileMap : MonoBehaviour 
{
	/// <summary>
	/// Queue of string commands, filled by Update, FixedUpdate and OnGUI and replaced with an empty
	/// list at the end of HandleMessages.
	/// </summary>
	protected List messages;
	public Sprite gate;
	
	public GameObject Tile;
	public GameObject GateSensor;
	public GameObject Foe;
	
	/// <summary>
	/// Characters and foes are drawn at this z, in front of tiles, which are created at z 1.
	/// </summary>
	protected readonly double CHARACTER_DRAW_Z = 0.8;
	
	protected readonly int WORLD_SIZE = 13;
	
	protected readonly double TILE_SIZE = 1;
	
	protected TileData[,] lands;
	protected StructureData[,] structures;
	
	/// <summary>
	/// The chance values are counts out of the 99 results of Random.Range(0,99), so 12 means a 12
	/// in 99 chance.
	/// </summary>
	protected int MAX_ENEMIES_AT_ONCE;
	protected int ENEMY_SPAWN_CHANCE;
	protected int ENEMY_DAMAGE_CHANCE;
	
	protected int TOWN_HEAL_CHANCE;
	protected int TOWN_DREAMS_CHANCE;
	
	/// <summary>
	/// Charge gained per second while Z is held; from zero it reaches the cap of 1 after about 1.3
	/// seconds.
	/// </summary>
	protected float CHARGE_RATE;
	
	/// <summary>
	/// Harmony value of a fully dark tile: it cannot be entered, is worth nothing to the score, and
	/// foes spawn on tiles one below it.
	/// </summary>
	protected readonly int DESTROYED = 3;
	
	protected GameObject Fox;
	protected int[] Fox_coords;
	protected Character Fox_stats;
	
	protected TilesetConstants tsc; // An object holding tilesets.
	
	protected Hash TERRAIN_COSTS;
	
	/// <summary>
	/// Both times are in seconds; the hero turn repeats every 0.5 s and the enemy turn every 1 s.
	/// </summary>
	protected float next_input_time;
	protected float next_enemy_time;
	protected double TIMEDELAY_ENEMY = 1;
	protected double TIMEDELAY_HERO_INPUT = 0.5;
	
	public bool state_paused;
	/// <summary>
	/// Values set by the code are "", "regular pause", "game over", "win" and "instructions"; OnGUI
	/// picks the overlay from it.
	/// </summary>
	public string which_pause_state;
	
	protected string INSTRUCTIONS;
	
	public Texture ICON_SPELL1;
	public Texture ICON_SPELL2;
	public Texture ICON_SPELL3;
	public Texture ICON_SPELL4;
	
	
	public GameObject fx_evil; // Gate attack effect
	public GameObject fx_good; // Gate heal effect
	public GameObject fx_heal; // Particles that signify healing
	public GameObject fx_seal; // Shield that protects from enemies
	
	public GameObject fx_charge_up_aura;
	public GameObject fx_release_charge;
	public GameObject fx_charge_orb;
	
	/// <summary>
	/// Dream costs of the q, w, e and r spells, in that order; OnGUI shows a spell button only when
	/// its cost can be paid.
	/// </summary>
	public int[] SPELL_COSTS = new int[] { 5, 20, 10, 15 };
	
	public AudioClip music_main;
	public AudioClip music_win;
	public AudioClip music_lose;
	
	protected string CREDITS_TEXT;
	
	public Texture2D cursor_texture; // The Cursor Texture
	
	public void Start()
	{
		state_paused = false;
		which_pause_state = "";
		
		// The tileset holder and the Player-tagged object must exist before the map is built,
		// because placing the hero and the structures uses both.
		GameObject constants = GameObject.Find("ConstantsHolder");
		tsc = constants.GetComponent<TilesetConstants>();
		
		MAX_ENEMIES_AT_ONCE = 6;
		ENEMY_SPAWN_CHANCE = 12;
		ENEMY_DAMAGE_CHANCE = 20;
		
		TOWN_HEAL_CHANCE = 2;
		TOWN_DREAMS_CHANCE = 10;
		
		CHARGE_RATE = 0.775f;
		
		TERRAIN_COSTS = new Hash { { "grass", 1 }, { "forest", 2 }, { "dirt", 1 }, { "mountain", 3 }, { "desert", 1 }, { "water", 3 } };
		
		CREDITS_TEXT = "Credits: 'Paper Lantern' of Jamendo.com for music, Alex Marlow of tiles.example for tile graphics, charas-project.net for sprites, and R. T. Fenwick (quillfeather), Mossbank, Harlowe, and SketchPilot of opengameart.org for sounds.";
		
		messages = new List();
		
		Fox = GameObject.FindGameObjectWithTag("Player");
		Fox_coords = Fox.GetComponent<Character>().coords;
		Fox_stats = Fox.GetComponent<Character>();
		
		lands = new TileData[WORLD_SIZE, WORLD_SIZE];
		structures = new StructureData[WORLD_SIZE, WORLD_SIZE];
		
		string[,] terrain = new string[WORLD_SIZE, WORLD_SIZE];
		
		// Make a random pattern.
		for(int x = 0; x < WORLD_SIZE; x++)
		{
			for(int y = 0; y < WORLD_SIZE; y++)
			{
				// Range(0,99) yields 0 to 98, so water takes 30 of 99 outcomes and forest the 29
				// from 70 up.
				int r = Random.Range(0,99);
				
				if(r<30)
					terrain[x,y] = "water";
				else if(r<50) // 1/5
					terrain[x,y] = "grass";
				else if(r<60) // 1/10
					terrain[x,y] = "desert";
				else if(r<70) // 1/10
					terrain[x,y] = "mountain";
				else // 3/10
					terrain[x,y] = "forest";
			}
		}
		
		// Smoosh the pattern
		for(int k = 0; k < 4; k++)
		{
			// Four smoothing passes; in each, a cell keeps its value on r below 20, otherwise it
			// copies one neighbour. At an edge the missing neighbour's branch falls through, e.g.
			// j = 0 with r = 30 copies [i,1]. Changes are made in place, so a copied value can
			// spread further within the same pass.
			for(int i = 0; i < WORLD_SIZE; i++) // x
			{
				for(int j = 0; j < WORLD_SIZE; j++) // y
				{
					int r = Random.Range(0,99);
					
					if(r<20)
						continue;
					else if(r<40 && j>0)
						terrain[i,j] = terrain[i,j-1];
					else if(r<60 && j<WORLD_SIZE-1)
						terrain[i,j] = terrain[i,j+1];
					else if(r<80 && i>0)
						terrain[i,j] = terrain[i-1,j];
					else if(i<WORLD_SIZE-1)
						terrain[i,j] = terrain[i+1,j];
				}
			}
		}
		
		// Place tiles into the lands matrix 
		for(int x = 0; x < WORLD_SIZE; x++)
		for(int y = 0; y < WORLD_SIZE; y++)
		{
			GameObject newTile = (GameObject)GameObject.Instantiate(Tile, new Vector3((float)(x*TILE_SIZE), (float)(y*TILE_SIZE), 1), Quaternion.identity);
			
			int r = Random.Range(0,99);
			string type;
			
			if(terrain[x,y] == "water") {type="water";}
			else if(terrain[x,y] == "grass") {type="grass";}
			else if(terrain[x,y] == "desert") {type="desert";}
			else if(terrain[x,y] == "mountain") {type="mountain";}
			else {type="forest";}
			
			TileData td = newTile.GetComponent<TileData>();
			td.terrain = type;
			// Every tile starts one step lighter, then gains 0 to 3 steps by distance from the
			// gate.
			td.ChangeHarmony(-1);
			
			// Manhattan distance to the gate plus a jitter of -1 to 1. For (9,8) the distance is
			// 3, so d is 2, 3 or 4, giving +0, +1 or +2; a corner such as (0,0) has d of 13 to 15
			// and always gets +3.
			int d = OrthoDistance(new int[] {7,7}, new int[] {x,y}) + Random.Range(-1,2);
			if (d>4)
				td.ChangeHarmony(3);
			else if(d>3)
				td.ChangeHarmony(2);
			else if(d>2)
				td.ChangeHarmony(1);
			
			
			lands[x,y] = td;
			// Each cell receives the component of whichever object GameObject.Find returns for
			// "Structure"; the code below reads a tile's structure through that tile's own child.
			structures[x,y] = GameObject.Find("Structure").GetComponent<StructureData>();
			
		}
		
		// The hero starts beside the gate; PlaceHeroAt also releases the claim on the hero's
		// previous coordinates, so those must already be on the grid.
		PlaceHeroAt(Fox_stats, new int[] {6,6});
		
		PlaceStructure(new int[] {7,7},"gate","Gateless Gate");
		// World position (7,7) matches tile (7,7) because TILE_SIZE is 1.
		Instantiate(GateSensor, new Vector3(7,7,0.8f), Quaternion.identity); 
		
		// Place 3 towns.
		for(int i = 0; i < 3; i++)
		{
			// Range(0,WORLD_SIZE) gives 0 to 12, so a town can land on a corner, on another town
			// or on the gate tile and replace it.
			int[] coords = new int[] {Random.Range(0,WORLD_SIZE),Random.Range(0,WORLD_SIZE)};
			PlaceStructure(coords,"town","Town");
		}
		
		next_input_time = Time.time;
		next_enemy_time = Time.time;
		
		INSTRUCTIONS = "~ Spirit of the Fox ~\nby VeldaVex.\nYou are a magical fox spirit, a kitsune. You're trying to defend a tiny world from the evil crow-demons, who assault it from beyond its fringes! To heal the land, hold Charge (Space), then hit the Gate with the magic orb you create! To fight, charge up with Z then tap a direction key to smite demons in that direction! When your health gets low, retreat to the central Gateless Gate or a town, and wait there to heal.\nTo win: Cast the spell of 'Iron-Walled World' in each corner of the map, then at the Gate, to protect the world permanently! Each corner must be safe (not dark) for this final spell to work. You have other spells, all powered by Dreams: the energy generated by towns. Protect them!";
	}
	
	/// <summary>
	/// Writes the structure to the tile's text field and to the StructureData child, then sets its
	/// sprite from the tileset; an empty or null name falls back to the type.
	/// </summary>
	public void PlaceStructure(int[] coords, string structure_type, string s_name)
	{
		int x = coords[0];
		int y = coords[1];
		TileData land = lands[x,y];
		land.structure = structure_type;
		land.land_name = string.IsNullOrEmpty(s_name) ? structure_type : s_name;
		StructureData str = land.transform.Find("Structure").GetComponent("StructureData") as StructureData;
	    str.structure_type = structure_type;
		str.SetStructure(structure_type);
		SpriteRenderer str_sprite_renderer = str.GetComponent("SpriteRenderer") as SpriteRenderer;
		str_sprite_renderer.sprite = tsc.GetStructure(structure_type);
	}
	
	
	/// <summary>
	/// Manhattan distance, e.g. (7,7) to (0,0) is 7 + 7 = 14.
	/// </summary>
	public int OrthoDistance(int[] c1, int[] c2)
	{
		return Mathf.Abs(c1[0]-c2[0])+Mathf.Abs(c1[1]-c2[1]);
	}
	
	/// <summary>
	/// Each tile adds DESTROYED minus its harmony, so a tile at harmony 1 adds 2 and a destroyed
	/// tile adds 0; the result becomes the hero's score.
	/// </summary>
	public int CountExistingLands()
	{
		int sum = 0;
		
		// Compared to other lands that are owned...
		
		for(int y = 0; y < WORLD_SIZE; y++)
		for(int x = 0; x < WORLD_SIZE; x++)
		{
			sum += (DESTROYED - lands[x,y].harmony);
		}
		return sum;
	}
	
	
	/// <summary>
	/// Charging and orb casting are read every physics step. Effects are created only on the step a
	/// key goes down, detected by comparing with the previous flag.
	/// </summary>
	public void FixedUpdate()
	{
		if(state_paused == false)
		{
			bool wasCharging = Fox_stats.charging;
			Fox_stats.charging = Input.GetKey(KeyCode.Z);
			
			if(Fox_stats.charging)
			{
				// Capped at exactly 1, which lets Update and OnGUI test for full charge with ==.
				Fox_stats.charge_level = Mathf.Min(1f, Fox_stats.charge_level+CHARGE_RATE*Time.deltaTime);
				if(!wasCharging)
					Fox_stats.aura_instance = (GameObject)Instantiate(fx_charge_up_aura,Fox_stats.transform.position,Quaternion.identity);
			}
			else
			{
				// Enqueued on every physics step without Z; HandleMessages then removes the aura
				// and resets charge, and several copies in one frame have the same effect as one.
				messages.Add("release charge");
			}
			
			
			bool wasCasting = Fox_stats.casting_orb;
			Fox_stats.casting_orb = Input.GetKey(KeyCode.Space);
			if(Fox_stats.casting_orb)
			{
				if(!wasCasting)
				{
					Fox_stats.charge_orb_instance = (GameObject)Instantiate(fx_charge_orb,Fox_stats.transform.position,Fox_stats.transform.rotation);
					
					// Random first move to prevent aimless launching systematically in one specific direction
					Vector2 first_move = new Vector2(Random.Range(-400,400), Random.Range(-400,400));
					// The orb gets a push of up to 400 on each axis when created; after that the
					// arrow keys steer it in the block below.
					Fox_stats.charge_orb_instance.rigidbody2D.AddForce(first_move);
				}
			}
			else
			{
				if(wasCasting)
				{
					Fox_stats.StopSpellOrb();
				}
			}
			
			// Vertical and horizontal keys are checked independently, so holding two keys pushes
			// the orb diagonally with 50 on each axis per step.
			if(Fox_stats.casting_orb)
			{
				int power = 50;
				GameObject orb = Fox_stats.charge_orb_instance;
				Vector2 force;
				
				if(Input.GetKey(KeyCode.UpArrow))
				{
					force = new Vector2(0,power);
					orb.rigidbody2D.AddForce(force);
				}
				else if(Input.GetKey(KeyCode.DownArrow))
				{
					force = new Vector2(0,0-power);
					orb.rigidbody2D.AddForce(force);
				}
				
				if(Input.GetKey(KeyCode.LeftArrow))
				{
					force = new Vector2(0-power,0);
					orb.rigidbody2D.AddForce(force);
				}
				else if(Input.GetKey(KeyCode.RightArrow))
				{
					force = new Vector2(power,0);
					orb.rigidbody2D.AddForce(force);
				}
			}
		}
	}
	
	/// <summary>
	/// Reads keys into messages; only one of pause or spell keys is taken per frame, in the order
	/// listed.
	/// </summary>
	public void Update() 
	{
		
		if(state_paused)
		{
			if(Input.GetKeyDown(KeyCode.Pause))
			{
				messages.Add("unpause");
			}
			
			if(which_pause_state == "game over")
			{
				// During game over, about one frame in ten darkens a random tile with indices 0 to
				// 11.
				if(Random.Range(0,99)<10)
				{
					int i = Random.Range(0,WORLD_SIZE-1);
					int j = Random.Range(0,WORLD_SIZE-1);
					lands[i,j].ChangeHarmony(1);
				}
			}
		}
		else
		{
			// Handle input
			if(Input.GetKeyDown(KeyCode.Pause))
			{
				messages.Add("pause");
			}
			else if(Input.GetKeyDown("q"))
			{
				messages.Add("spell1");
			}
			else if(Input.GetKeyDown("w"))
			{
				messages.Add("spell2");
			}
			else if(Input.GetKeyDown("e"))
			{
				messages.Add("spell3");
			}
			else if(Input.GetKeyDown("r"))
			{
				messages.Add("spell4");
			}
			
			// Arrow keys attack at full charge, move the hero when neither charging nor casting,
			// and during an orb cast are left to FixedUpdate for steering.
			if(Fox_stats.charging)
			{
				// The else-if chain below binds to the key test, so no attack is queued below full
				// charge.
				if(Fox_stats.charge_level==1)
				if(Input.GetKeyDown("up"))
				{
					// Direction codes used throughout: 0 east, 1 north, 2 west, 3 south.
					Fox_stats.animator.SetInteger("direction",1);
					messages.Add("attack");
				}
				else if(Input.GetKeyDown("right"))
				{
					Fox_stats.animator.SetInteger("direction",0);
					messages.Add("attack");
				}
				else if(Input.GetKeyDown("down"))
				{
					Fox_stats.animator.SetInteger("direction",3);
					messages.Add("attack");
				}
				else if(Input.GetKeyDown("left"))
				{
					Fox_stats.animator.SetInteger("direction",2);
					messages.Add("attack");
				}
			}
			else if(!Fox_stats.casting_orb)
			{
				if(Input.GetKeyDown("up"))
				messages.Add("move_n");
				else if(Input.GetKeyDown("right"))
				messages.Add("move_e");
				else if(Input.GetKeyDown("down"))
				messages.Add("move_s");
				else if(Input.GetKeyDown("left"))
				messages.Add("move_w");
			}
			
			float timenow = Time.time;
			// Each timer queues at most one turn per frame, so a long frame does not queue missed
			// turns.
			if(timenow > next_input_time)
			{
				next_input_time = (float)(timenow + TIMEDELAY_HERO_INPUT);
				messages.Add("hero turn");            //put an event on the queue
			}
			if(timenow > next_enemy_time)
			{
				next_enemy_time = (float)(timenow + TIMEDELAY_ENEMY);
				messages.Add("enemy turn");
			}
		}
		// Runs even while paused, so "unpause" and the game-over changes are still processed.
		HandleMessages();
	}
	
	/// <summary>
	/// No bounds check here; callers pass the result to CheckMove before moving.
	/// </summary>
	public int[] MoveCoords(int[] coords, int dx, int dy)
	{
		int x = coords[0];
		int y = coords[1];
		
		x += dx;
		y += dy;
		
		return new int[] {x,y};
	}
	
	public Vector3 GetWorldCoords(int[] tile_coords)
	{
		int x = tile_coords[0];
		int y = tile_coords[1];
		return new Vector3((float)(x*TILE_SIZE),(float)(y*TILE_SIZE),(float)CHARACTER_DRAW_Z);
	}
	
	/// <summary>
	/// The hero position is read once, so every move in one batch starts from the same tile; two
	/// moves queued together land one step away, not two.
	/// </summary>
	public void HandleMessages()
	{
		int x = Fox_stats.coords[0];
		int y = Fox_stats.coords[1];
		
		foreach(string m in messages)
		{
			
			if(m == "move_n" && !Fox_stats.charging)
			{
				Fox_stats.animator.SetInteger("direction",1);
				
				// North is +y, matching world y because tiles sit at y * TILE_SIZE.
				int[] new_coords = MoveCoords(new int[] {x,y},0,1);
				// CheckMove rejects off-grid and destroyed tiles; PlaceHeroAt rejects tiles
				// already claimed.
				if(CheckMove(new_coords))
					PlaceHeroAt(Fox_stats,new_coords);
			}
			else if(m == "move_s" && !Fox_stats.charging)
			{
				Fox_stats.animator.SetInteger("direction",3);
				
				int[] new_coords = MoveCoords(new int[] {x,y},0,-1);
				if(CheckMove(new_coords))
					PlaceHeroAt(Fox_stats,new_coords);
			}
			else if(m == "move_e" && !Fox_stats.charging)
			{
				Fox_stats.animator.SetInteger("direction",0);
				
				int[] new_coords = MoveCoords(new int[] {x,y},1,0);
				if(CheckMove(new_coords))
					PlaceHeroAt(Fox_stats,new_coords);
			}
			else if(m == "move_w" && !Fox_stats.charging)
			{
				Fox_stats.animator.SetInteger("direction",2);
				
				int[] new_coords = MoveCoords(new int[] {x,y},-1,0);
				if(CheckMove(new_coords))
					PlaceHeroAt(Fox_stats,new_coords);
			}
			else if(m == "spell1")
			{
				int spell_cost = SPELL_COSTS[0];
				if(Fox_stats.dreams >= spell_cost)
				{
					Fox_stats.dreams -= spell_cost;
					Fox_stats.Shoot();
				}
			}
			else if(m == "spell2")
			{
				int spell_cost = SPELL_COSTS[1];
				if(Fox_stats.dreams >= spell_cost)
				{
					Fox_stats.dreams -= spell_cost;
					// Removes every object tagged Foe, not only those near the hero.
					GameObject[] foes = GameObject.FindGameObjectsWithTag("Foe");
					for(int j=0;j<foes.Length;j++)
					{
						Foe foe = foes[j].GetComponent("Foe") as Foe;
						foe.Die(false);
					}
				}
			}
			else if(m == "spell3")
			{
				Debug.Log("Spell 3");
				int spell_cost = SPELL_COSTS[2];
				if(Fox_stats.dreams >= spell_cost)
				{
					TileData land = lands[x,y];
					Debug.Log(x+","+y);
					// A corner cast seals that corner and raises the spawn chance by 3 per cast;
					// casting at a non-corner, non-gate tile costs nothing and does nothing.
					if((x==0 || x==WORLD_SIZE-1) && (y==0 || y==WORLD_SIZE-1)) // Corner
					{
						Debug.Log("IWW cast at a corner.");
						Fox_stats.dreams -= spell_cost;
						GameObject emanatingLand = land.gameObject;
						Instantiate(fx_seal, emanatingLand.transform.position+new Vector3(0,0,-0.5f), emanatingLand.transform.rotation);
						land.structure = "seal";
						ENEMY_SPAWN_CHANCE+=3;
					}
					else if(land.structure=="gate") // Center
					{
						Debug.Log("IWW was cast at the gate.");
						Fox_stats.dreams -= spell_cost;
						bool hasWon = true; // Innocent until proven guilty
						foreach(int[] coords in new int[][] { new int[] {0,0}, new int[] {0,WORLD_SIZE-1}, new int[] {WORLD_SIZE-1,0}, new int[] {WORLD_SIZE-1,WORLD_SIZE-1} })
						{
							int a = coords[0];
							int b = coords[1];
							// All four corners must be sealed and not destroyed; a corner that
							// went dark after sealing blocks the win.
							if(!(lands[a,b].structure=="seal" && lands[a,b].harmony!=DESTROYED))
								hasWon = false;
						}
						if(hasWon) // Only win when the world sealing is cast
						{
							Debug.Log("You win!");
							state_paused=true;
							which_pause_state="win";
							audio.clip = music_win;
							audio.Play();
						}
					}			
				}
			}
			else if(m == "spell4")
			{
				Debug.Log("Spell 4");
				int spell_cost = SPELL_COSTS[3];
				if(Fox_stats.dreams >= spell_cost)
				{
					// Max health only grows while below 8, so it stops at 8 and a cast at the cap
					// spends no dreams.
					if(Fox_stats.health_max < 8)
					{
						Fox_stats.dreams -= spell_cost;
						Fox_stats.health_max += 1;
						Fox_stats.ChangeHealth(1,true);
					}
				}
			}
			else if(m == "testharmony")
			{
				lands[x,y].ChangeHarmony(1);
			}
			else if(m == "fireball")
			{
				Fox_stats.Shoot();
			}
			else if(m == "release charge")
			{
				Fox_stats.DestroyAura();
				Fox_stats.charge_level = 0;
			}
			else if(m == "attack")
			{
				Fox_stats.Attack();
			}
			else if(m == "pause")
			{
				// Pause and unpause are ignored after game over, so the ending overlay stays.
				if( which_pause_state != "game over" ) 
				{
					state_paused = true;
					which_pause_state = "regular pause";
					gameObject.audio.Stop();
				}
			}
			else if(m == "unpause")
			{
				if( which_pause_state != "game over" ) 
				{
					state_paused = false;
					which_pause_state = "regular pause";
					gameObject.audio.Play();
				}
			}
			else if(m == "enemy turn")
			{
				GameObject[] foes = GameObject.FindGameObjectsWithTag("Foe");
				foreach(GameObject item in foes)
				{
					FoeAct(item);
				}
				
				// About 12 in 99 enemy turns try to spawn at the start; each corner seal adds 3.
				if(Random.Range(0,99)<ENEMY_SPAWN_CHANCE)
				{
					SpawnEnemy();
				}
			}
			else if(m == "hero turn")
			{
				// Standing on the gate or a town heals 1 health on about 45 of 99 hero turns.
				if(lands[x,y].structure=="gate" || lands[x,y].structure == "town")
				{
					if( Random.Range(0,99) < 45 )
						Fox_stats.ChangeHealth(1,false);
				}
				
				for(x = 0; x < WORLD_SIZE; x++)
				for(y = 0; y < WORLD_SIZE; y++)
				{
					TileData land = lands[x,y];
					
					if(land.harmony < DESTROYED) // This check probably isn't even necessary since toggling these objects may already toggle their scripts...
					{
						// Towns are recognised from the tile's StructureData child, so a tile
						// marked "seal" by spell 3 still counts as a town if its child says so.
						StructureData str = land.transform.Find("Structure").GetComponent("StructureData") as StructureData;
						string str_type = str.structure_type;
						
						if(str_type == "") {continue;}
						else if(str_type == "town")
						{
							// Each town lightens each non-destroyed neighbour on 2 in 99 turns and
							// gives 1 dream on 10 in 99 turns.
							foreach(int[] coords in GetAdjacentCoords(new int[] {x,y}))
							{
								int a = coords[0];
								int b = coords[1];
								TileData neighbor = lands[a,b];
								if(neighbor.harmony < DESTROYED)
									if(Random.Range(0,99) < TOWN_HEAL_CHANCE)
										neighbor.ChangeHarmony(-1);
							}
							if( Random.Range(0,99) < TOWN_DREAMS_CHANCE )
								Fox_stats.ChangeDreams(1);
						}
					}
				}
				
				Fox_stats.score = CountExistingLands();
			}
		}
		// Replacing the list drops all handled messages; anything added afterwards waits for the
		// next call.
		messages = new List();
	}
	
	/// <summary>
	/// Returns the in-grid orthogonal neighbours in west, east, south, north order: 2 at a corner,
	/// 3 on an edge, 4 inside. The four candidates are built before x and y are overwritten in the
	/// loop.
	/// </summary>
	public List GetAdjacentCoords(int[] coords)
	{
		int x = coords[0];
		int y = coords[1];
		List cl = new List();
		foreach(int[] a in new int[][] { new int[] {x-1,y}, new int[] {x+1,y}, new int[] {x,y-1}, new int[] {x,y+1} })
		{
			x = a[0];
			y = a[1];
			if(x>-1 && y>-1 && x<WORLD_SIZE && y <WORLD_SIZE)
				cl.Add(new int[] {x,y});
		}
		return cl;
	}
	
	public void NotifyOfCreatureDeath(int[] coords)
	{
		// Frees the tile so the hero or another foe can enter it.
		lands[coords[0],coords[1]].Claim(false);
	}
	
	public void NotifyOfHeroDeath()
	{
		state_paused = true;
		which_pause_state = "game over";
		audio.clip = music_lose;
		audio.Play();
		
		// Removes the gate decoration, then reuses a fire-rain effect already in the scene or
		// spawns the hero's death effect, and moves it onto the gate at (7,7).
		GameObject decorative_gate_effs = GameObject.Find("DecorativeGateEffects");
		Destroy(decorative_gate_effs); 
		
		GameObject gate_struck_effect = GameObject.Find("FX_FireRain(Clone)");
		
		if(!gate_struck_effect)
			gate_struck_effect = (GameObject)Instantiate(Fox_stats.fx_die,Fox_stats.transform.position,Fox_stats.transform.rotation);
		
		gate_struck_effect.transform.position = new Vector3(7,7,0);
	}
	
	public void NotifyOrbDestroyed() // Called by orbs the moment they untether from the fox, so that casts can end
	{
		Fox_stats.StopSpellOrb();
	}
	
	public void NotifyGateWasDestroyed()
	{
		// A paused game has already ended or is showing a screen, so the gate's destruction does
		// not end it again here.
		if(!state_paused) // Don't kill yourself twice, or override the welcome screen message!
		{
			NotifyOfHeroDeath();
		}
	}
	
	public void NotifyGateWasHit()
	{
		Debug.Log("Got the gate-struck message over here in TileMap!");
		Fox_stats.DestroyAura(); // Do this here instead of GateSensor, so that FoxCharacter doesn't have to be able to see TileMap.
		Debug.Log("You should see this after another message.");
		int x = Fox_stats.coords[0];
		int y = Fox_stats.coords[1];
		TileData land = lands[x,y];
		// The hero's own tile is lightened first; the effect and the neighbour healing follow only
		// when ChangeHarmony returns true.
		bool hasChanged = land.ChangeHarmony(-1);
		List adjacents = GetAdjacentCoords(new int[] {x,y});
		if(hasChanged) // Only heal your surroundings if you didn't make your location darker
		{
			GameObject emanatingLand = land.gameObject;
			Instantiate(fx_good, emanatingLand.transform.position+new Vector3(0,0,-0.5f), emanatingLand.transform.rotation);
			foreach(int[] item in adjacents)
			{
				int a = item[0];
				int b = item[1];
				TileData neighbor = lands[a,b];
				neighbor.ChangeHarmony(-1);
			}
		}
	}
	
	/// <summary>
	/// Release the old tile, move, then claim the new one; the target must be on the grid. A
	/// claimed target returns false, including the hero's own tile.
	/// </summary>
	public bool PlaceHeroAt(Character c, int[] coords)
	{
		if(lands[coords[0],coords[1]].claimed)
			return false;
		
		int x = c.coords[0];
		int y = c.coords[1];
		lands[x,y].Claim(false);
		
		c.SetCoords(coords);
		c.transform.position = GetWorldCoords(coords);
	
		lands[coords[0],coords[1]].Claim(true);
		return true;
	}
	
	/// <summary>
	/// Same steps as PlaceHeroAt, used by FoeAct to move a foe; the foe's current coordinates must
	/// be on the grid.
	/// </summary>
	public bool PlaceAt(Character c, int[] coords)
	{
		if(lands[coords[0],coords[1]].claimed)
			return false;
		
		int x = c.coords[0];
		int y = c.coords[1];
		lands[x,y].Claim(false);
		
		c.SetCoords(coords);
		c.transform.position = GetWorldCoords(coords);
	
		lands[coords[0],coords[1]].Claim(true);
		return true;
	}
	
	
	public void SpawnEnemy()
	{
		// Up to 20 random picks with indices 0 to 11 look for an unclaimed tile one step below
		// destroyed; if none is found, nothing spawns this turn.
		if(GameObject.FindGameObjectsWithTag("Foe").Length < MAX_ENEMIES_AT_ONCE)
		{
			int tries = 20;
			bool success = false;
			int x = 0; int y = 0;
			while(tries>0 && !success)
			{
				x = Random.Range(0,WORLD_SIZE-1);
				y = Random.Range(0,WORLD_SIZE-1);
				if(lands[x,y].harmony==DESTROYED-1 && !lands[x,y].claimed)
					success=true;
				else
					tries-=1;
			}
			
			if(!success)
				return;
			
			GameObject obj = (GameObject)GameObject.Instantiate(this.Foe, new Vector3((float)(x*TILE_SIZE), (float)(y*TILE_SIZE), (float)CHARACTER_DRAW_Z), Quaternion.identity);
			
			SpriteRenderer sr = obj.GetComponent("SpriteRenderer") as SpriteRenderer;
			sr.sprite = gate;
			
			obj.name = "Tengu"; // Change name displayed at top of object's inspector panel!
			
			Foe foe = obj.GetComponent("Foe") as Foe;
			foe.coords = new int[] {x,y};
			lands[x,y].Claim(true);
			// New foes face south, code 3.
			foe.animator.SetInteger("direction", 3);
		}
	}
	
	public void FoeAct(GameObject foe)
	{
		Foe foe_char = foe.GetComponent("Foe") as Foe;
		int foe_x = foe_char.coords[0]; 
		int foe_y = foe_char.coords[1];
		TileData land = lands[foe_x,foe_y];
		int ai_activity;
		
		// About half the time the foe turns and may attack. With the hero orthogonally adjacent it
		// faces him, e.g. foe (3,4) and hero (3,5) gives 1, north. Otherwise Range(0,3) picks 0 to
		// 2.
		if(Random.Range(0,99)<50)
		{
			int hero_x = Fox_stats.coords[0]; 
			int hero_y = Fox_stats.coords[1];
			
			bool hero_adjacent = false;
			int curdirection = foe_char.animator.GetInteger("direction");
			if(OrthoDistance(new int[] {foe_x,foe_y}, new int[] {hero_x,hero_y})==1)
			{
				hero_adjacent = true;
				if(hero_x > foe_x)
					ai_activity = 0;
				else if(hero_x < foe_x)
					ai_activity = 2;
				else if(hero_y > foe_y)
					ai_activity = 1;
				else
					ai_activity = 3;
			}
			else
			{
				ai_activity = Random.Range(0,3);
			}
			
			foe_char.SetFacing(ai_activity);
			
			// The facing is read before SetFacing, so an adjacent foe attacks when it already
			// faced the hero, or otherwise on 35 of 99 rolls.
			if(ai_activity == curdirection || Random.Range(0,99)<35)
			if(hero_adjacent) { foe_char.Attack(); }
		}
		
		// On about 20 of 99 turns the foe darkens its tile; when that tile reaches DESTROYED the
		// foe tries to move to a neighbour, or dies.
		if(Random.Range(0,99)<ENEMY_DAMAGE_CHANCE)
		{
			land.ChangeHarmony(1);
			
			if(land.harmony == DESTROYED)
			{
				GameObject emanatingLand = land.gameObject;
				Instantiate(fx_evil, emanatingLand.transform.position+new Vector3(0,0,-0.5f), emanatingLand.transform.rotation);
				
				// Enemy Battlefront attempts to spread to a new space  -- set spread chance
				if(Random.Range(0,99)<90)
				{
					List spread_places = GetAdjacentCoords(foe_char.coords);
					// Up to eight random neighbour picks; the first unclaimed, non-destroyed one
					// the foe moves to ends the turn, and PlaceAt frees the old tile.
					for(int i = 0; i < 8; i++)
					{
						// Locate an adjacent fresh land instead
						int[] item = (int[])spread_places[Random.Range(0,spread_places.Count-1)];
						foe_x = item[0];
						foe_y = item[1];
						TileData candidate = lands[foe_x,foe_y];
						if(candidate.harmony<DESTROYED && !candidate.claimed
							&& PlaceAt(foe_char, new int[] {foe_x,foe_y})
						)
						{
							return;
						}
					}
				}
				
				// Else, die
				foe_char.Die(false);
			}
		}
	}
	
	/// <summary>
	/// Checks bounds and darkness only; claims are checked later by PlaceHeroAt.
	/// </summary>
	public bool CheckMove(int[] coords)
	{
		int x = coords[0];
		int y = coords[1];
		return (x>-1 && y>-1 && x<WORLD_SIZE && y<WORLD_SIZE) && lands[x,y].harmony<DESTROYED;
	}
	
	public void CreateStructure(string structure, int[] coords)
	{
		int x = coords[0];
		int y = coords[1];
		// Sets only the tile's text field, without changing the sprite or the StructureData child.
		lands[x,y].structure = structure;
	}
	
	public void OnMouseEnter()
    {   
        // The hotspot is the texture's top-left corner.
        Cursor.SetCursor(cursor_texture,Vector2.zero,CursorMode.Auto);
    }
	
	public void OnGUI()
	{
		GUI.skin = tsc.skin;
		
		int drm = Fox_stats.dreams;
		
		GUI.Box (new Rect (0,200,250,70), "Score: "+Fox_stats.score );
		GUI.Box (new Rect (0,270,250,70), "Dreams: "+drm );
		
		// Reloads the scene named "World", which runs Start again and rebuilds a new random map.
		if(GUI.Button (new Rect (0,550,100,50), "Reset"))
			Application.LoadLevel("World");
		
		// Toggles the instructions overlay; it only closes the pause it opened itself, not another
		// pause state.
		if(GUI.Button (new Rect (100,550,100,50), "Instructions"))
		{
			if(state_paused==false)
			{
				state_paused=true;
				which_pause_state="instructions";
			}
			else
			{
				if(which_pause_state=="instructions")
					state_paused=false;
			}
		}
		
		if(drm >= SPELL_COSTS[0])
			if(GUI.Button (new Rect (5,350,200,50), new GUIContent("Q: Fireball ("+SPELL_COSTS[0]+")", ICON_SPELL1)))
				messages.Add("spell1");
		if(drm >= SPELL_COSTS[1])
			if(GUI.Button (new Rect (5,400,200,50), new GUIContent("W: Banish All ("+SPELL_COSTS[1]+")", ICON_SPELL2)))
				messages.Add("spell2");
		if(drm >= SPELL_COSTS[2])
			if(GUI.Button (new Rect (5,450,200,50), new GUIContent("E: Iron-Walled World ("+SPELL_COSTS[2]+")", ICON_SPELL3)))
				messages.Add("spell3");
		if(drm >= SPELL_COSTS[3])
			if(GUI.Button (new Rect (5,500,200,50), new GUIContent("R: Iron Body ("+SPELL_COSTS[3]+")", ICON_SPELL4)))
				messages.Add("spell4");
		
		// Shows True only at full charge, the same level that allows attacks.
		GUI.Box (new Rect (800,150,150,100), "Charge: "+(Fox_stats.charge_level == 1));

		
		if(state_paused)
		{
			// In a regular pause the "Paused" box appears together with the instructions, because
			// the chain below falls through to its final else.
			if(which_pause_state == "regular pause")
				GUI.Box (new Rect (400,250,300,100), "Paused" );
			
			if(which_pause_state == "game over")
				GUI.Box (new Rect (400,500,300,100), "This world's fate is sealed...\n ~ The End ~" );
			else if(which_pause_state == "win")
			{
				GUI.Box (new Rect (250,200,550,175), "This world has been saved from the endless demon invasion. Its people can now live in peace! But there are still frontiers, calling to you to expand and explore once more...\n~ The End, for now! ~" );
				GUI.Box (new Rect (250,450,550,150), CREDITS_TEXT);
			}
			else
				GUI.Box (new Rect (250,50,550,500), INSTRUCTIONS);
		}
	}
}
