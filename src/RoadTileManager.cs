/*
 * Keeps an endless road and water surface ahead of the car by recycling pooled objects along z.
 * Road tiles are chained front fit to back fit, and water tiles are spaced a fixed length apart.
 * Each frame, Update adds at most one road tile and one water tile ahead of the car, and retires
 * at most one of each behind it. Index 0 of the road list is a tile that stays; it is slid forward
 * behind the others, and its back fit is the respawn point. Reset returns everything to the pools
 * and rebuilds by running SubclassAwake and then Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoadTileManager : Singleton<RoadTileManager>
{
	//THIS CAN NOT CHANGE
	private const float waterTileLength = 1000f;

	//Tiles
    [SerializeField]
    private Tile testTile;
    [SerializeField]
    private List<Tile> tileList;

	//RaceManager
	[SerializeField]
    private RacingGameKit.Race_Manager raceManager;

	//Waypoint
	[SerializeField]
	private RacingGameKit.WayPointItem waypoint1;
	
	//Water
	[SerializeField]
	private List<GameObject> waterTiles;
	
	//Car
    [SerializeField]
	private GameObject trackLimits;
    [HideInInspector]
    public GameObject car;

	/// <summary>
	/// Road tiles in use, in z order; index 0 is the tile that stays behind the others and index 1
	/// is the next one to be retired.
	/// </summary>
	public List<Tile> onUseRoadtileList;
	/// <summary>
	/// Water tiles in use, in z order; AddWaterTile extends from the last one and RemoveWaterTile
	/// retires the first.
	/// </summary>
	public List<GameObject> onUseWatertileList;

	public Transform carRespawnPosition;

    [SerializeField]
    private Ranking ranking;

    [SerializeField]
    private FriendPictureSupport friendPictureSupportPrefab;
    /// <summary>
    /// Boards made by AddFriendBoard; Update destroys each one once it is 100 units behind the car,
    /// and Reset destroys the rest.
    /// </summary>
    List<FriendPictureSupport> friendBoards;

    private bool isTutorial = false;
	
	[SerializeField]
	private float mirroredTileOffset = 42f;
	
	protected override void SubclassAwake()
	{
        onUseRoadtileList = new List<Tile>();
		
		// tileList[0] is the initial tile, placed here and taken out of the pool before AddRoadTile
		// draws.
		Tile firstTile = tileList[0];
		tileList.RemoveAt(0);
		
		firstTile.transform.position= Vector3.zero;
		firstTile.gameObject.SetActive(true);
		
		onUseRoadtileList.Add(firstTile);
		
		// The water pool must hold at least one object; the first one starts at the origin, like
		// the first road tile.
		GameObject firstWaterTile = waterTiles[0];
		firstWaterTile.transform.position = Vector3.zero;
		firstWaterTile.gameObject.SetActive(true);
		
		waterTiles.Remove(firstWaterTile);
		
		onUseWatertileList.Add(firstWaterTile);

        friendBoards = new List<FriendPictureSupport>();
	}
	
	void Start ()
	{
		// Lays tiles until the last front fit passes z 900, or only 100 in tutorial mode, so
		// SetTutorialMode takes effect at the next Start or Reset.
		while (onUseRoadtileList[onUseRoadtileList.Count-1].frontFit.transform.position.z < (isTutorial ? 100 : 900))
		{
            if (testTile != null)
            {
                AddTestingRoadTile();
            }
            else
            {
                AddRoadTile();
            }
		}
		
		// With 1000 units per tile from z 0, this lays water tiles at 0, 1000 and 2000, then stops
		// because 2000 is not below 1900.
		while (onUseWatertileList[onUseWatertileList.Count-1].transform.position.z < 1900)
		{
			AddWaterTile();
		}
	}
	
	void Update ()
	{
		// The car is not assigned here; it is looked up by the clone name of the first AI racer
		// prefab, retried each frame until found, and nothing else runs until then.
		if(car == null)
		{
			car = GameObject.Find(raceManager.AIRacerPrefab[0].name + "(Clone)");
			return;
		}
		
		if(onUseRoadtileList.Count == 0)
		{
			return;
		}

		// Keeps about 900 units of road ahead; only one tile is added per frame, so a fast car is
		// caught up over several frames.
		if(car.transform.position.z + 900 > onUseRoadtileList[onUseRoadtileList.Count - 1].frontFit.position.z)
		{
            if (testTile != null)
            {
                AddTestingRoadTile();
            }
            else
            {
                AddRoadTile();
            }
		}
		// Index 1 is retired once its front fit is 100 units behind the car; index 0 is never
		// taken out here.
		if (car.transform.position.z - 100 > onUseRoadtileList[1].frontFit.position.z)
		{
            if (testTile != null)
            {
                RemoveTestingRoadTile();
            }
            else
            {
                RemoveRoadTile();
            }
		}
        for (int i = 0; i < friendBoards.Count; i++ )
        {
            FriendPictureSupport item = friendBoards[i];
            if (car.transform.position.z - 100 > item.transform.position.z)
            {
                friendBoards.Remove(item);
                Destroy(item.gameObject);
                // Steps i back after a removal so the item that shifted into slot i is not
                // skipped.
                i--;
            }
        }
		
		// Water is kept 1900 units ahead of the car and the first tile is dropped once it is 1100
		// units behind.
		if (car.transform.position.z + 1900 > onUseWatertileList[onUseWatertileList.Count - 1].transform.position.z)
		{
            AddWaterTile();
		}
		if (car.transform.position.z - 1100 > onUseWatertileList[0].transform.position.z)
		{
            RemoveWaterTile();
		}
	}
	
	private void AddRoadTile()
	{
		// The int overload excludes the max, so the index is 0..Count-1. The pool needs at least
		// one tile.
		Tile newTile = tileList[Random.Range(0, tileList.Count)];
		
		// A tile is mirrored about half the time: a mirrored tile has x scale -1 and sits at x
		// mirroredTileOffset, otherwise it has scale 1 at x 0. The scale is set on every lay, so a
		// reused tile never keeps an old flip.
		float randomChance = Random.Range(0.0f, 1.0f);
		float xOffset = 0f;
		float mirrorX = 1f;
		
		//Create Mirrored Tile
		if (randomChance > 0.5f)
		{
			xOffset = mirroredTileOffset;
			mirrorX = -1f;
		}
		
		// Example: with the last front fit at z 300 and this tile's back fit at local z -20, the
		// tile goes to z 320, which puts its back fit on 300 at unit scale.
		newTile.transform.position = new Vector3(xOffset, 0, onUseRoadtileList[onUseRoadtileList.Count-1].frontFit.position.z + Mathf.Abs(newTile.backFit.transform.localPosition.z));
		newTile.transform.localScale = new Vector3(mirrorX, newTile.transform.localScale.y, newTile.transform.localScale.z);
		newTile.gameObject.SetActive(true);
		
		// The tile is taken out of the pool once chosen, so it is in only one list; the pool must
		// not be empty.
		tileList.Remove(newTile);
		
		onUseRoadtileList.Add(newTile);
	}

    private void AddTestingRoadTile()
    {
        // Test mode lays fresh, never-mirrored copies of testTile instead of pooled tiles;
        // RemoveTestingRoadTile destroys them.
        Tile tileInstance = (Tile) Instantiate(testTile);

        tileInstance.gameObject.SetActive(true);
        tileInstance.transform.position = new Vector3(0, 0, onUseRoadtileList[onUseRoadtileList.Count - 1].frontFit.position.z + Mathf.Abs(tileInstance.backFit.transform.localPosition.z));

        onUseRoadtileList.Add(tileInstance);
    }
	
	private void AddWaterTile()
	{
		GameObject newWaterTile = waterTiles[0];
		newWaterTile.gameObject.SetActive(true);
		
		waterTiles.Remove(newWaterTile);
		
		newWaterTile.transform.position = new Vector3(0, 0, onUseWatertileList[onUseWatertileList.Count-1].transform.position.z + waterTileLength);
		
		onUseWatertileList.Add(newWaterTile);
	}
	
	private void RemoveRoadTile()
	{
        Tile oldTile = onUseRoadtileList[1];
        // Disabling the tile lets Tile.OnEnable clear its crossed flag when it is laid again.
        oldTile.gameObject.SetActive(false);
		
		onUseRoadtileList.RemoveAt(1); //Remove old tile
		
		// The initial tile must go back to index 0 so that SubclassAwake can take it out of the
		// pool.
		if (oldTile.name == "000InitialTile")
		{
            tileList.Insert(0, oldTile);
		}
		else
		{
            tileList.Add(oldTile);
		}
		
		// After the removal, the old index 2 is index 1. The kept tile is slid so its front fit
		// meets that tile's back fit: a back fit at z 500 and a front fit at local z 20 put it at
		// z 480.
		onUseRoadtileList[0].transform.position = new Vector3(0, 0, onUseRoadtileList[1].backFit.position.z - Mathf.Abs(onUseRoadtileList[0].frontFit.transform.localPosition.z)); //Move scene position to new position

        car.GetComponent<CarRespawner>().carRespawnPosition = onUseRoadtileList[0].backFit.transform;
	}

    private void RemoveTestingRoadTile()
    {
        Destroy(onUseRoadtileList[1].gameObject);

        onUseRoadtileList.RemoveAt(1);

        onUseRoadtileList[0].transform.position = new Vector3(0, 0, onUseRoadtileList[1].backFit.position.z - Mathf.Abs(onUseRoadtileList[0].frontFit.transform.localPosition.z)); //Move scene position to new position

        car.GetComponent<CarRespawner>().carRespawnPosition = onUseRoadtileList[0].backFit.transform;
    }
	
	private void RemoveWaterTile ()
	{
		GameObject oldWaterTile = onUseWatertileList[0];
		oldWaterTile.gameObject.SetActive(false);
		
		// Returned tiles go to the end while AddWaterTile takes from the front, so the tile idle
		// longest is reused first.
		waterTiles.Add(oldWaterTile);
		
		onUseWatertileList.RemoveAt(0);
	}

    public void SetTutorialMode(bool isTutorial)
    {
        this.isTutorial = isTutorial;
    }

    public Transform GetRespawnTransform()
    {
        // The same transform that RemoveRoadTile hands to the car's respawner.
        return onUseRoadtileList[0].backFit.transform;
    }

    public void AddFriendBoard(int score, Vector3 position)
    {
        for (int i = 0; i < ranking.PlayerPosition; i++)
        {
            // Only index PlayerPosition - 1 passes this check, so each call makes at most one
            // board. It is made only when that item's score equals the given score and its
            // FacebookId is not the logged-in user's.
            if (i == ranking.PlayerPosition - 1 &&
                i < ranking.RankingItems.Count &&
                ranking.RankingItems[i] != null &&
                ranking.RankingItems[i].Score == score &&
                ranking.RankingItems[i].FacebookId != FB.UserId)
            {
                // The board goes at x 21, 10 units short of the given z.
                FriendPictureSupport item = InstantiateRankingItem(ranking.RankingItems[i], new Vector3(21, position.y, position.z - 10));
                friendBoards.Add(item);
            }
        }
    }

    public FriendPictureSupport InstantiateRankingItem(RankingItem rankingItem, Vector3 position)
    {
        FriendPictureSupport friend = (FriendPictureSupport)Instantiate(friendPictureSupportPrefab, position, Quaternion.identity);
        GameObject friendPicture = (GameObject)Instantiate(rankingItem.gameObject, position, Quaternion.identity);
        // Only the root and its direct children are moved to the Default layer; deeper children
        // keep their layers.
        friendPicture.gameObject.layer = LayerMask.NameToLayer("Default");
        // Lifts the support 1.5 units above the given position; the picture stays at that
        // position.
        friend.transform.position += Vector3.up * 1.5f;
        
        //Replace layers of friendPicture to Default
        for (int i = 0; i < friendPicture.transform.childCount; i++)
        {
            friendPicture.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Default");
        }
        
        // The copy gets the source's FacebookId and this ranking before UpdateImage runs, so the
        // image is built from those values.
        friendPicture.GetComponent<RankingItem>().FacebookId = rankingItem.FacebookId;
        friendPicture.GetComponent<RankingItem>().Ranking = ranking;
        friendPicture.GetComponent<RankingItem>().UpdateImage();

        friend.SetPicture(friendPicture);

        return friend;
    }

    public RacingGameKit.Race_Manager RaceManager
	{
		get
		{
			return raceManager;
		}
		set
		{
			raceManager = value;
		}
	}

    /// <summary>
    /// Returns every tile to its pool, with the initial tile first, then rebuilds from z 0 through
    /// SubclassAwake and Start.
    /// </summary>
    public void Reset()
    {
        if (onUseRoadtileList != null)
        {
            while (onUseRoadtileList.Count > 0)
            {
                // The tile named 000InitialTile goes to the front of the pool, where SubclassAwake
                // takes it as the first tile; all other tiles go to the end.
                if (onUseRoadtileList[onUseRoadtileList.Count - 1].name == "000InitialTile")
                {
                    tileList.Insert(0, onUseRoadtileList[onUseRoadtileList.Count - 1]);
                }
                else
                {
                    tileList.Add(onUseRoadtileList[onUseRoadtileList.Count - 1]);
                }
                onUseRoadtileList[onUseRoadtileList.Count - 1].gameObject.SetActive(false);
                onUseRoadtileList.RemoveAt(onUseRoadtileList.Count - 1);
            }
        }

        if (onUseWatertileList != null)
        {
            while (onUseWatertileList.Count > 0)
            {
                waterTiles.Add(onUseWatertileList[onUseWatertileList.Count - 1]);
                onUseWatertileList[onUseWatertileList.Count - 1].gameObject.SetActive(false);
                onUseWatertileList.RemoveAt(onUseWatertileList.Count - 1);
            }
        }

        foreach (FriendPictureSupport item in friendBoards)
        {
            Destroy(item.gameObject);
        }
        friendBoards.Clear();

        // SubclassAwake runs first so the first road and water tiles sit at index 0 before Start
        // extends from the last ones.
        SubclassAwake();
        Start();
    }
}
