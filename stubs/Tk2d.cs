// Stand-in for the tk2d 2D UI toolkit: text meshes, sprites, UI items that send their click message and a
// scrollable area. Plain components; the host prints the labels and clicks the items. Not the toolkit.
using System.Linq;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public void Commit() { }
}

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
}

/// <summary>Sends its click message (a target game object and a method name, set in the scene) when clicked.</summary>
public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName;

	public void SimulateClick()
	{
		if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName);
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public float VisibleAreaLength = 4f;
	public float ContentLength { get; set; }
	public float Value { get; private set; }

	/// <summary>The vertical extent of the renderers under the content container.</summary>
	public float MeasureContentLength()
	{
		var bounds = contentContainer.GetComponentsInChildren<Renderer>().Select(r => r.bounds).ToList();
		return bounds.Count == 0 ? 0 : bounds.Max(b => b.max.y) - bounds.Min(b => b.min.y);
	}

	public void SetScrollPercentWithoutEvent(float percent) { Value = percent; }
}
