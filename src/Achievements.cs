using UnityEngine;

public class Achievements {

	public enum ACHIEVEMENTS {
		VAULT_SCORE_10,
		VAULT_SCORE_25,
		VAULT_SCORE_50,
		VAULT_SCORE_100,
		VAULT_COLLECT_60_COINS_IN_A_GAME,
		VAULT_GO_THROUGH_100_HOOPS,
		VAULT_50_JUMPS_ON_PADS,
		VAULT_50_DEATHS_ON_BALLOONS,
		VAULT_LAND_ON_A_LOG,
		VAULT_LAND_ON_SMALL_LOG,
		VAULT_JUMP_ON_COLLAPSING_PLATFORM,
		VAULT_UNLOCK_A_CHARACTER,
		VAULT_UNLOCK_ALL_CHARACTERS
	};

	// the achievement id is the value's name, as the other services use placeholder ids
	public static void report(ACHIEVEMENTS a)
	{
		GameServices.ReportAchievement(a.ToString());
	}
}
