using UnityEngine;

/// <summary>
/// Component that handles dragging for a jigsaw piece. This is
/// put on a parent of all dragged pieces.
/// </summary>
[AddComponentMenu( "Activity/Jigsaw/Dragging Manager" )]
[RequireComponent( typeof( Draggable ) )]
public class JigsawPieceDragger : MonoBehaviour
{
	public JigsawPuzzle ParentPuzzle
	{
		get;
		set;
	}

	public void OnDragEnded()
	{
		foreach( JigsawPiece l_jpCurrent in GetComponentsInChildren( typeof( JigsawPiece ) ) )
		{
			l_jpCurrent.OnDragEnded();
		}
		transform.DetachChildren();
		ParentPuzzle.SortPieces();
		ParentPuzzle.SaveState();
	}
}
