using UnityEngine;

/// <summary>
/// A sprite that follows the input position (the inventory item the player is holding).
/// </summary>
[AddComponentMenu("")]
[RequireComponent(typeof(Sprite))]
public class CursorFollower : MonoBehaviour
{
	public Camera m_inCamera;

	public void SetSpriteUV(SpriteUV uv)
	{
		GetComponent<Sprite>().SetSpriteUV(uv);
	}

	public void UpdatePosition()
	{
		Vector3 position = HybridInput.GetInputPosition(m_inCamera);
		if (Input.touchCount > 0)
			position += (Vector3)HybridInput.AdjustedTouchscreenOffset;
		position.z = transform.position.z;
		transform.position = position;
	}

	protected void Update()
	{
		UpdatePosition();
	}
}
