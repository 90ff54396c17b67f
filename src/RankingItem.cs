/*
 * Renders one ranking row. Setup stores the owning Ranking and Facebook id, loads the profile
 * picture, toggles the highlight background and fills the position, score and name labels. The
 * picture comes from the Ranking's pool when present. Otherwise it is requested as a 160x160 image
 * from the graph API, then pooled and applied when the reply arrives. Position and Score parse the
 * label text back, so they rely on Setup having written numbers there.
 */
using Facebook;

using UnityEngine;

public class RankingItem : MonoBehaviour
{
	#region Serialized Members

	[SerializeField]
	private Renderer picture;

	[SerializeField]
	private tk2dTextMesh positionLabel;

	[SerializeField]
	private tk2dTextMesh scoreLabel;

	[SerializeField]
	private tk2dTextMesh nameLabel;

	[SerializeField]
	private GameObject background;

	#endregion

	#region Private Members

	private Ranking ranking;

	string url;

	string fbId;

	#endregion

	#region Public Members
	public int Position { get { return int.Parse(positionLabel.text); } }
	public int Score { get { return int.Parse(scoreLabel.text); } }
	public string FacebookId 
	{ 
		get
		{
			return fbId;
		}
		set
		{
			fbId = value;
		}
	}
	public Ranking Ranking
	{
		get
		{
			return ranking;
		}
		set
		{
			ranking = value;
		}
	}
	#endregion
	
	#region Public Methods

	public void Setup(string fbId, string name, int score, int position, Ranking ranking, bool enableBackground = false)
	{
		this.ranking = ranking;
		this.fbId = fbId;
		// Needs ranking, set just above, and runs before the labels are filled.
		UpdateImage ();
		if(background != null)
			background.SetActive(enableBackground);
		if(positionLabel != null)
			positionLabel.text = position.ToString();
		if(scoreLabel != null)
			scoreLabel.text = score.ToString();
		if(nameLabel != null)
			nameLabel.text = name;
	}

	public void UpdateImage()
	{
		if(ranking.GetUserPicture(fbId) == null)
		{
			// Asynchronous; the texture arrives in OnGetImage. Rows requesting the same id before
			// any reply each send their own request, and the pool keeps the first result.
			FB.API(fbId + "/picture?type=square&height=160&width=160", HttpMethod.GET, OnGetImage);
		}
		else
		{
			picture.material.SetTexture("_MainTex", ranking.GetUserPicture(fbId));
		}
	}

	private void OnGetImage(FBResult result)
	{
		if(string.IsNullOrEmpty(result.Error))
		{
			if(result.Texture != null)
			{
				ranking.AddUserPictureToPool(fbId, result.Texture);

				// The texture is pooled even when this row's renderer or material is missing; only
				// applying it is guarded.
				if(picture != null && picture.material != null)
				{
					picture.material.SetTexture("_MainTex", result.Texture);
				}
			}
		}
	}

	public void HideText()
	{
		nameLabel.gameObject.SetActive (false);
		scoreLabel.gameObject.SetActive (false);
		positionLabel.gameObject.SetActive (false);
	}
	#endregion

	private void OnDisable() 
	{
		StopAllCoroutines();
	}

	public float GetHeight()
	{
		// The picture renderer's world-space height, which Ranking uses as the row height for
		// spacing.
		return picture.bounds.size.y;
	}
}
