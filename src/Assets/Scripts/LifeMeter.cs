/*
 * Draws the player's health meter: Start caches the Player-tagged Character and the
 * ConstantsHolder's TilesetConstants, then each OnGUI reads health and draws an empty bar for the
 * maximum with a full bar for current health over it.
 */
using UnityEngine;

public class LifeMeter : MonoBehaviour {
	public GUISkin skin;
	public Texture2D meter_full;
	public Texture2D meter_empty;

	protected int health;
	protected int health_max;

	protected GameObject fox;
	protected Character fox_script;

	protected Boo.Lang.Hash meter_bg;
	protected Boo.Lang.Hash meter_health;

	public Texture2D health_meter_texture;
	protected TilesetConstants tsc;

	public void Start() {
		fox = GameObject.FindGameObjectWithTag("Player");
		fox_script = fox.GetComponent<Character>();

		GameObject constants = GameObject.Find("ConstantsHolder");
		tsc = constants.GetComponent<TilesetConstants>();
	}
	
	public void OnGUI() {		
		GUI.skin = tsc.skin;
		// GetHealth returns {health, health_max}, so {3, 4} gives bars 90 and 120 pixels wide.
		int[] fox_health = fox_script.GetHealth();
		health = fox_health[0];
		health_max = fox_health[1];

		//Empty bar first
		GUI.DrawTextureWithTexCoords(new Rect(0, 0, 30*health_max, 25), meter_empty, new Rect(0, 0, 0.123f*health_max, 1));
		
		//Full bar second, w/dynamic health
		GUI.DrawTextureWithTexCoords(new Rect(3, 0, 30*health, 25), meter_full, new Rect(0, 0, 0.125f*health, 1));
	}
}
