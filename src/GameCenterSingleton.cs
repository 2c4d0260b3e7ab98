using UnityEngine;

// Game Center is iOS only: on this Android build no instance is made, so Instance stays null.
public class GameCenterSingleton {

	public static GameCenterSingleton Instance;

	public void Initialize()
	{
	}
}
