/*
 * Runs a jigsaw whose pieces are first placed by catching inventory items and are then dragged
 * into clusters or onto fixed goal points. ItemUsed places the first matching unplaced piece at
 * the input point. Drag hands the piece's cluster root to the shared dragger. CheckCompleted
 * starts completion according to the assembly mode. Placement is saved as a space-separated token
 * string after each change and restored in Start, which then restacks the pieces by depth.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ItemCatcher))]
[AddComponentMenu("Activity/Jigsaw/Puzzle")]
public class JigsawPuzzle : Puzzle, ICaughtItemUser
{
	public Camera InCamera
	{
		get
		{
			return m_dragger.GetComponent<Draggable>().m_inCamera;
		}
	}

	public override bool CanBeActive
	{
		get
		{
			if (!Layer.IsActiveLayer(gameObject))
			{
				return false;
			}

			// make sure that puzzle isn't activated if we don't 
			// have the chance to solve it because of insufficient
			// quantity of pieces

			Dictionary<InventoryItem,int> itemMap = new Dictionary<InventoryItem, int>();
			// Counts the unplaced pieces per item. If any item needs more pieces than its
			// Quantity, such as three unplaced pieces on an item with Quantity 2, the puzzle stays
			// inactive.
			for (int i = 0; i < m_pieces.Length; i++)
			{
				JigsawPiece piece = m_pieces[i];
				if (!piece.Placed)
				{
					if (itemMap.ContainsKey(piece.m_item))
					{
						itemMap[piece.m_item]++;
					}
					else
					{
						itemMap[piece.m_item] = 1;
					}

					if (itemMap[piece.m_item] > piece.m_item.Quantity)
					{
						return false;
					}
				}
			}

			return true;
		}
	}

	public bool ItemUsed(InventoryItem item)
	{
		int index = 0;
		// Only the first unplaced piece with a matching item is placed, and pieces with no item
		// are skipped. The piece jumps to the input point at its own depth, its consumed counter
		// rises, proximity is checked, and the state is saved.
		for (int i = 0; i < m_pieces.Length; i++)
		{
			if (m_pieces[i].m_item == null)
			{
				continue;
			}
			if (m_pieces[i].m_item == item && !m_pieces[i].Placed)
			{
				m_pieces[i].Placed = true;
				Vector3 inputPosition = HybridInput.GetInputPosition(InCamera);
				inputPosition.z = m_pieces[i].transform.position.z;
				m_pieces[i].transform.position = inputPosition;
				m_pieces[i].m_itemConsumedCountVar.Value++;
				m_pieces[i].CheckProximity();
				SaveState();
				return true;
            }
            index++;
		}
		return false;
	}

	public void CheckCompleted()
	{
		// In floating mode without absolute assembly, all pieces must share one cluster root.
		// Comparing neighbours is enough because equality carries along the array.
		if (m_floatingAssembly && !m_absoluteAssembly)
		{
			for (int i = 0; i < m_pieces.Length - 1; i++)
			{
				if (m_pieces[i].ClusterRoot != m_pieces[i + 1].ClusterRoot)
				{
					return;
				}
			}
		}
		// In absolute mode every piece's cluster root must be in place. With neither flag set,
		// completion starts at once.
		if (m_absoluteAssembly)
		{
			for (int j = 0; j < m_pieces.Length; j++)
			{
				if (!m_pieces[j].ClusterRoot.AbsoluteInPlace)
				{
					return;
				}
			}
		}
		StartCoroutine(OnCompleted());
	}

	public void SortPieces()
	{
		JigsawPiece[] unsortedPieces = new JigsawPiece[m_pieces.Length];
		Array.Copy(m_pieces, unsortedPieces, m_pieces.Length);

		// The comparator puts cluster roots first, earliest Timestamp first, and non-roots after
		// them. This lets the loop below stop at the first non-root.
		Array.Sort(
				unsortedPieces, 
				delegate(JigsawPiece x, JigsawPiece y)
				{
					if (x.ClusterRoot != x)
					{
						return (y.ClusterRoot != y) ? 0 : 1;
					}
					if (y.ClusterRoot != y)
					{
						return -1;
					}
					if (x.Timestamp > y.Timestamp)
					{
						return 1;
					}
					if (x.Timestamp < y.Timestamp)
					{
						return -1;
					}
					return 0;
				});

		for (int i = 0; i < unsortedPieces.Length; i++)
		{
			JigsawPiece p = unsortedPieces[i];
			// termination cond
			if (p.ClusterRoot != p)
			{
				break;
			}

			if (p.Placed)
			{
				if (m_finalPieceParent != null)
				{
					p.transform.parent = m_finalPieceParent.transform;
				}

				if (p.AbsoluteInPlace)
				{
					p.transform.position = new Vector3(p.transform.position.x, p.transform.position.y, m_lockedPieceZ);
				}
				else
				{
					// Roots touched later get a larger i and so a lower z. With the defaults,
					// index 3 goes to -50 - 6 = -56.
					p.transform.position = new Vector3(p.transform.position.x, p.transform.position.y, m_loosePieceZ - (i*2));			
				}
			}
		}
	}

	public List<InventoryItem> DesiredItems()
	{
		List<InventoryItem> itemList = new List<InventoryItem>();
		foreach (JigsawPiece p in m_pieces)
		{
			itemList.Add(p.m_item);
		}

		return itemList;
	}

	public override void Skip()
	{
		// Every unplaced piece is marked placed and its item counted as consumed. Then all pieces
		// move to their goal points and each is locked to itself before saving.
		for (int i = 0; i < m_pieces.Length; i++)
		{
			if (!m_pieces[i].Placed)
			{
				m_pieces[i].m_itemConsumedCountVar.Value++;
				m_pieces[i].Placed = true;
			}
		}
		for (int j = 0; j < m_pieces.Length; j++)
		{
			m_pieces[j].MoveToGoalPoint();
			m_pieces[j].LockTo(m_pieces[j]);
		}
		SaveState();
		base.Skip();
	}

	public void Drag(JigsawPiece jp, Vector2 position)
	{
		// The dragger moves to the grabbed piece before the cluster root is reparented under it.
		// The root is then raised to the active depth and timestamped, so SortPieces orders it
		// after earlier roots.
		m_dragger.transform.position = jp.transform.position;
		JigsawPiece clusterRoot = jp.ClusterRoot;
		clusterRoot.transform.parent = m_dragger.transform;
		clusterRoot.transform.position = new Vector3(clusterRoot.transform.position.x, clusterRoot.transform.position.y, m_activePieceZ);
		clusterRoot.Timestamp = Time.time;
		m_dragger.GetComponent<Draggable>().OnInputDown(position);
	}

	public void CorrectPlacementSFX()
	{
		if (m_correctPlacementSFX != null)
		{
			AudioManager.PlaySFX(m_correctPlacementSFX);
		}
	}

	[ContextMenu("Anchor all pieces")]
	public void AnchorAll()
	{
		for (int i = 0; i < m_pieces.Length; i++)
		{
			m_pieces[i].SetGoalAtCurrent();
		}
	}

	public void SaveState()
	{
		// One token per piece, joined by spaces. 'x' means unplaced, the piece's own index means
		// absolutely in place, the root's Index means a cluster member, and 'p' means anything
		// else. Four pieces might save as 'x 1 1 p'.
		string serializedState = string.Empty;
		for (int i = 0; i < m_pieces.Length; i++)
		{
			if (!m_pieces[i].Placed)
			{
				serializedState += "x"; // unplaced piece
			}
			else if (m_pieces[i].AbsoluteInPlace)
			{
				serializedState += i; // absolutely placed piece
			}
			else if (m_pieces[i].ClusterRoot != m_pieces[i]) // member of a floating cluster
			{
				serializedState += m_pieces[i].ClusterRoot.Index; // relative position
			}
			else
			{
				serializedState += "p"; // neither locked nor loose, just placed
			}

			if (i < m_pieces.Length - 1)
			{
				serializedState += " ";
			}
		}

		m_serializedState.Value = serializedState;
	}

	public JigsawPiece[] m_pieces;
	public JigsawPieceDragger m_dragger;
	public StateString m_serializedState;
	public bool m_absoluteAssembly;
	public bool m_floatingAssembly;
	public bool m_moveToAbsoluteOnComplete;
	public GameObject m_finalPieceParent;
	public float m_lockedPieceZ = -10f;
	public float m_loosePieceZ = -50f;
	public float m_activePieceZ = -100f;
	public AudioClip[] m_correctPlacementSFX = new AudioClip[0];

	protected override void Start()
    {
		// Registers with the required ItemCatcher. It then gives each piece its index and assembly
		// mode before the saved state is read.
		GetComponent<ItemCatcher>().User = this;
		m_dragger.ParentPuzzle = this;

		for (int i = 0; i < m_pieces.Length; i++)
		{
			m_pieces[i].ParentPuzzle = this;
			m_pieces[i].FloatingAssembly = m_floatingAssembly;
			m_pieces[i].AbsoluteAssembly = m_absoluteAssembly;
			m_pieces[i].Index = i;
		}

		// An empty saved string means a fresh start, where pieces without an item count as already
		// placed.
		if (m_serializedState.Value == string.Empty)
		{
			for (int j = 0; j < m_pieces.Length; j++)
			{
				if (m_pieces[j].m_item == null)
				{
					m_pieces[j].Placed = true;
				}
				else
				{
					m_pieces[j].Placed = false;
				}
			}
		}
		else
		{
			// Tokens are read by position, so at least one token per piece is needed. A numeric
			// token locks the piece to the piece at that index, which for an absolutely placed
			// piece is itself.
			string[] tokens = m_serializedState.Value.Split(' ');
			for (int k = 0; k < m_pieces.Length; k++)
			{
				if (tokens[k] == "x")
				{
					m_pieces[k].Placed = false;
				}
				else if (tokens[k] == "p")
				{
					m_pieces[k].Placed = true;
				}
				else // floating, indexed
				{
					m_pieces[k].Placed = true;
					int index = int.Parse(tokens[k]);
					m_pieces[k].LockTo(m_pieces[index]);
				}
			}
		}

		SortPieces();
		base.Start();
		return;
	}

	protected override IEnumerator OnCompleted()
	{
		// Holds a SkippableLockout entry while, in floating mode with move-on-complete, the
		// cluster flies to its goal and every piece is locked to itself. It then deactivates and
		// starts the completion queue.
		SkippableLockout.Add();
		if (m_floatingAssembly && !m_absoluteAssembly && m_moveToAbsoluteOnComplete)
		{
			yield return m_pieces[0].ClusterRoot.FlyToGoalPoint();
			foreach(JigsawPiece jp in m_pieces)
			{
				jp.LockTo(jp);
				if (m_finalPieceParent != null)
				{
					jp.transform.parent = m_finalPieceParent.transform;
				}
			}
		}
		Active = false;
		SkippableLockout.Subtract();
		if (m_actionQueueOnCompleted)
		{
			m_actionQueueOnCompleted.StartActionQueue();
		}
		yield break;
	}

	[ContextMenu("Move all pieces to goal")]
	protected void MovePiecesToGoal()
	{
		// ParentPuzzle is set here because otherwise it is only assigned in Start.
		foreach (JigsawPiece p in m_pieces)
		{
			p.ParentPuzzle = this;
			p.transform.position = new Vector3(p.GoalPoint.x, p.GoalPoint.y, m_lockedPieceZ);
		}
	}
}
