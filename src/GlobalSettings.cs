/*
 * Keeps the first instance as a scene-surviving singleton sharing character sprites; later
 * instances stay unregistered.
 */
using UnityEngine;



public class GlobalSettings : MonoBehaviour
{
	public const bool		AMAZON = false;

	public static GlobalSettings instance;
	
	public Sprite[]	characterSprites;
	
	
	void Awake ()
    {
		if(instance)
		{
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(gameObject);
    }
}
