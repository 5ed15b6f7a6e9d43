/*
 * Declares a static leaderboard handle, plus leaderboard ID and score fields for each instance.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenterMgr : MonoBehaviour {

	private static ILeaderboard m_Leaderboard;

	private string leaderboardID = string.Empty;
	private long value;
}
