/*
 * Counts the road tiles the car has passed, skipping tutorial tiles, and shows the count in a text
 * label. Update reads the in-use tiles from the road manager and, when the player is logged in to
 * Facebook, asks the manager for a friend board three tiles ahead.
 */
using UnityEngine;

public class Score : Singleton<Score> 
{
    [SerializeField]
    private RoadTileManager roadTileManager;

	[SerializeField]
	private tk2dTextMesh scoreLabel;
	
	private int score;

	void Start ()
	{
		score = 0;
		scoreLabel.text = "0";
	}
	
	void Update () 
	{
        if (roadTileManager != null && roadTileManager.car != null)
        {
            // Because of the break below, only the first uncrossed tile is checked each frame, so
            // at most one tile is scored per frame even if the car has passed several.
            foreach (Tile tile in roadTileManager.onUseRoadtileList) 
            {
                if (!tile.hasBeenCrossed)
                {
                    if (tile.frontFit.transform.position.z < roadTileManager.car.transform.position.z) 
                    {
                        CrossedTile(tile);
                        if (FB.IsLoggedIn)
                        {
                            int index = roadTileManager.onUseRoadtileList.IndexOf(tile);
                            if (roadTileManager.onUseRoadtileList.Count > index + 3)
                            {
                                // The board goes at x 11, 2 units above the front fit of the tile
                                // three ahead, with a score two past the count just updated.
                                Vector3 position = new Vector3(11, roadTileManager.onUseRoadtileList[index + 3].frontFit.position.y + 2, roadTileManager.onUseRoadtileList[index + 3].frontFit.position.z);
                                Singleton<RoadTileManager>.Instance.AddFriendBoard(score + 2, position);
                            }
                        }
                    }
                    break;
                }
            }
        }
	}
	
	private void CrossedTile (Tile tile)
	{
        tile.hasBeenCrossed = true;
        // Tutorial tiles are still marked crossed so the scan moves past them, but they add
        // nothing to the score.
        if(!tile.IsTutorialTile)
        {
            score++;
            scoreLabel.text = score.ToString();
        }
    }

    public int CurrentScore
    {
        get
        {
            return score;
        }
    }

    public void ResetScore()
    {
        score = 0;
        scoreLabel.text = "0";
    }
}
