using UnityEngine;

public class StructureData : MonoBehaviour
{
	public string structure_type;
	
	// Use this for initialization
	public void Awake()
	{
		// Holds this value until SetStructure assigns the real type.
		structure_type = "Starting Value";
	}
		
	//Set the structure type for hovering text, etc.
	public void SetStructure(string st)
	{		
		structure_type = st;
	}
}
