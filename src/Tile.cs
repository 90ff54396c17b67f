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

    void Start()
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
