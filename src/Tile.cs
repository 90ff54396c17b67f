using UnityEngine;

public class Tile : MonoBehaviour
{
    [SerializeField]
    private bool tutorialTile;

    [HideInInspector]
    public bool hasBeenCrossed;
	
	/// <summary>
	/// Joints where neighbouring tiles meet along z.
	/// </summary>
	public Transform backFit, frontFit;

    // Pooled tiles are enabled each time they are laid, so each lay can score again.
    void OnEnable()
    {
        hasBeenCrossed = false;
    }

    public bool IsTutorialTile
    {
        get
        {
            return tutorialTile;
        }
    }
}
