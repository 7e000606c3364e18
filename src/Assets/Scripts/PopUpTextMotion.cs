using UnityEngine;

public class PopUpTextMotion : MonoBehaviour
{
    protected float alpha;
    public float scroll_speed;
    protected float duration;
    
	// Use this for initialization
	public void Awake()
	{
        alpha = 1.0f;
        scroll_speed = 0.05f;
        // Alpha fades from 1 to 0 over 1.5 s, about 0.011 per frame at 60 fps. The object is
        // destroyed on the first frame after alpha reaches 0.
        duration = 1.5f;
	}
	
	// Update is called once per frame
	public void Update()
	{
        if (alpha > 0)
        {
            // Rises 0.05 viewport units per second, about 0.075 of the screen height over the full
            // fade.
            transform.position = new Vector3(transform.position.x, transform.position.y + (scroll_speed*Time.deltaTime), transform.position.z);

            //Decrease alpha over due course of the duration 
            alpha = alpha - (Time.deltaTime)/duration;

            Color tempColor = guiText.material.color;
            tempColor.a = alpha;
            guiText.material.color = tempColor;
        }
        else
        {
            Destroy(gameObject);
        }
	}
}
