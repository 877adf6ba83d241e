/*
 * Plain data holder for one player's identity, picture, level progress, record stats, kill total
 * and current mission score.
 */
using UnityEngine;
using iBoxDB.LocalServer;
using UnityEngine.SceneManagement;

public class FbUser{
	public string fbId;
	public string fbName;
	public Texture fbTexture;
	public int lastLevelPointer;
    public int recordBlocksNumber;
    public int recordDamageNumber;
    public int recordSurvivalMonsters;
    public int totalKills;
	public int currentMissionScore;
}
