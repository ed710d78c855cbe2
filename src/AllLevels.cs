using UnityEngine;

/// <summary>
/// The scene numbers of the game's 30 levels in play order; FinishLevel reads its level number and the next scene here.
/// </summary>
public static class AllLevels {
	public static int[] levels = {1, 3, 15, 37, 2, 4, 5, 6, 7, 8, 9, 10, 11, 29, 12, 13, 32, 14, 16, 17, 18, 19, 20, 40, 21, 22, 24, 23, 46, 47};
}
