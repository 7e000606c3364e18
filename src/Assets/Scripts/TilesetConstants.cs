using UnityEngine;

//Holds the tile set, assigned in the scene on the object named "ConstantsHolder"
public class TilesetConstants : MonoBehaviour
{
	//One sprite per terrain and darkness (0..2)
	public Sprite desert, desert1, desert2;
	public Sprite dirt, dirt1, dirt2;
	public Sprite forest, forest1, forest2;
	public Sprite grass, grass1, grass2;
	public Sprite mountain, mountain1, mountain2;
	public Sprite water, water1, water2;

	//Structure sprites
	public Sprite gate;
	public Sprite town;

	public GUISkin skin;

	//The structure sprite for a structure type (gate, town)
	public Sprite GetStructure(string type)
	{
		if (type == "gate") return gate;
		else if (type == "town") return town;
		return null;
	}
}
