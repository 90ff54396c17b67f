/*
 * Shows the Facebook scores ranking in a scrollable list. Init recreates the item list, then loads
 * scores when logged in or hides the ranking otherwise; it stops early while blocked, which
 * MenuScreen uses during a score post. OnGetScores parses the graph response and sorts entries by
 * descending score. It then builds one RankingItem per distinct Facebook id with 1-based
 * positions, highlights the player's row, sizes the scroll area and scrolls to the player.
 * RankingItem rows cache profile pictures here through AddUserPictureToPool and GetUserPicture.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Facebook;

public class Ranking : MonoBehaviour
{
	#region Serialized Members

	[SerializeField]
	private RankingItem rankingItemPrefab;

	[SerializeField]
	private GameObject rankingContent;

	[SerializeField]
	private tk2dUIScrollableArea scrollableArea;

	[SerializeField]
	private Vector3 initialPosition;

	[SerializeField]
	private float verticalOffset;

	[SerializeField]
	private GameObject laodingAnimation;

	[SerializeField]
	private bool enableScrollWhenDontNeeded = true;

	#endregion

	#region Private Members

	private List<RankingItem> rankingItems;
	private int playerPosition;
	private bool blocked;
	private RankingItem myRankingItem;

	/// <summary>
	/// Keyed by Facebook id; the first texture stored for an id is kept.
	/// </summary>
	private Dictionary<string, Texture2D> picturesPool = new Dictionary<string, Texture2D>();

	#endregion

	#region Public Members

	public List<RankingItem> RankingItems { get { return rankingItems; } }
	public int PlayerPosition { get { return playerPosition; } }
	#endregion

	/// <summary>
	/// Runs on each activation and re-scrolls to the player's row when one exists.
	/// </summary>
	private void OnEnable() 
	{	
		ScrollToPlayerPosition ();
	}

	public void Init()
	{
		// Recreated before the blocked check, so the list is empty even when loading is skipped.
		rankingItems = new List<RankingItem>();

		if(blocked)
		{
			return;
		}

		if(FB.IsLoggedIn)
		{
			EnableRankingItems(true);
			UpdateRanking();
		}
		else
		{
			EnableRankingItems(false);
		}
	}

	public void EnableRankingItems(bool enable)
	{
		rankingContent.SetActive(enable);
	}

	public void UpdateRanking()
	{
		// Asynchronous; the reply is handled by OnGetScores.
		FB.API("/" + FB.AppId + "/scores", HttpMethod.GET, OnGetScores, null);
	}

	private void OnGetScores(FBResult result)
	{
		if(string.IsNullOrEmpty(result.Error))
		{
			var json = SimpleJSON.JSONNode.Parse(result.Text);

			var datas = json["data"].AsArray;
			
			var rankingDescriptors = new List<RankingDescriptor>();

			RankingDescriptor playerDescriptor = null;

			int pos = 0;
			foreach(SimpleJSON.JSONNode item in datas)
			{
				var itemDescriptor = new RankingDescriptor();
				itemDescriptor.facebookId = item["user"]["id"];
				itemDescriptor.score = int.Parse(item["score"]);
				itemDescriptor.name = item["user"]["name"];

				rankingDescriptors.Add(itemDescriptor);

				if(itemDescriptor.facebookId == FB.UserId)
				{
					playerDescriptor = itemDescriptor;
					// This index refers to the unsorted response order, not the sorted ranking.
					playerPosition = pos;
				}
				pos ++;
			}

			// Uses RankingDescriptor.CompareTo, so the highest score comes first.
			rankingDescriptors.Sort();

			int currentPosition = 1;
			foreach(var item in rankingDescriptors)
			{
				// Ids already in rankingItems get no new row and use up no position number.
				if(RankingItemsContains(item.facebookId))
				{
					continue;
				}
				var newRankingItem = (RankingItem)Instantiate(rankingItemPrefab, Vector3.zero, Quaternion.identity);
				if(playerDescriptor != null && item.facebookId == playerDescriptor.facebookId)
				{
					newRankingItem.Setup(item.facebookId, item.name, item.score, currentPosition++, this, true);
					myRankingItem = newRankingItem;
				}
				else
				{
					newRankingItem.Setup(item.facebookId, item.name, item.score, currentPosition++, this, false);
				}
				rankingItems.Add (newRankingItem);
				AddItemToScrollableArea(newRankingItem);
			}

			UpdateScrollableArea();
			ScrollToPlayerPosition ();

			if (myRankingItem != null && myRankingItem.Position == 1) 
			{
				MenuScreen.Instance.ShowBragButton(true);
			}
		}
	}

	private bool RankingItemsContains(string fbId)
	{
		foreach(var item in rankingItems)
		{
			if(item.FacebookId == fbId)
			{
				return true;
			}
		}

		return false;
	}

	private void OnClickFacebookButton()
	{		
		FB.Login("user_friends,publish_actions", OnConnectToFacebook);
	}

	private void OnConnectToFacebook(FBResult result)
	{
		if(FB.IsLoggedIn)
		{
			EnableRankingItems(true);
			UpdateRanking();
		}
	}

	private void AddItemToScrollableArea(RankingItem item)
	{
		item.transform.parent = scrollableArea.contentContainer.transform;
		// As in CarsMenu, the item is added to the list before this call, so Count-1 places the
		// first row at initialPosition.
		item.transform.localPosition = initialPosition + Vector3.down  * (item.GetHeight() + verticalOffset) * (rankingItems.Count - 1);
	}

	private void UpdateScrollableArea()
	{
		float contentLength = 0;

		if(rankingItems.Count > 0)
		{
			contentLength = scrollableArea.MeasureContentLength();
		}
		else
		{
			scrollableArea.ContentLength = contentLength;
			return;
		}

		if(enableScrollWhenDontNeeded)
		{
			// With enableScrollWhenDontNeeded set, short content is stretched just past the view
			// so it still scrolls. For example, content 3 in a view of 5 becomes 5.1.
			scrollableArea.ContentLength = contentLength >= scrollableArea.VisibleAreaLength ? 
																		contentLength : 
																			scrollableArea.VisibleAreaLength + 0.1f;
		}
		else
		{
			scrollableArea.ContentLength = contentLength;
		}
	}

	public void DestroyRanking()
	{
		if(rankingItems != null)
		{
			foreach(var item in rankingItems)
			{
				if(item != null && item.gameObject != null)
				{
					Destroy(item.gameObject);
				}
			}
		}

		rankingItems.Clear();
	}

	public void AddUserPictureToPool(string fbId, Texture2D picture)
	{
		if(picturesPool == null || string.IsNullOrEmpty(fbId))
		{
			return;
		}

		if(!picturesPool.ContainsKey(fbId))
		{
			picturesPool.Add(fbId, picture);
		}
	}

	public Texture2D GetUserPicture(string fbId)
	{
		if(picturesPool == null || string.IsNullOrEmpty(fbId))
		{
			return null;
		}

		if(picturesPool.ContainsKey(fbId))
		{
			return picturesPool[fbId];
		}

		return null;
	}

	/// <summary>
	/// While blocked, Init returns without loading, and the loading animation shows.
	/// </summary>
	public void Block()
	{
		blocked = true;
		laodingAnimation.SetActive (true);
	}

	public void Unblock()
	{
		blocked = false;
		laodingAnimation.SetActive (false);
	}

	private void ScrollToPlayerPosition()
	{
		if (this.myRankingItem != null) {
			// Position is 1-based, so the top row maps to 1/Count and the last row to 1.0. For
			// example, 2nd of 4 scrolls to 0.5.
			float pos = (float)this.myRankingItem.Position / rankingItems.Count;
			scrollableArea.SetScrollPercentWithoutEvent (pos);			
		}
	}
}
