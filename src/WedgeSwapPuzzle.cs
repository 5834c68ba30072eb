using UnityEngine;
using System.Collections;

/// <summary>
/// A complete WedgeSwap puzzle.  Controls and records the state of the puzzle
/// </summary>
[AddComponentMenu("Activity/Wedge Swap/Puzzle")]
public class WedgeSwapPuzzle : Puzzle
{
	public WedgeSwapWedge[] Tiles;
	
	/// <summary>
	/// A string representing the order and orientation of the wedges.
	/// </summary>
	public StateString PositionsVar;
	
	/// <summary>
	/// The wedge's translation sound.
	/// </summary>
	public AudioClip SwapSound;
	/// <summary>
	/// The wedge's lift sound.
	/// </summary>
	public AudioClip LiftSound;
	/// <summary>
	/// The wedge's drop sound.
	/// </summary>
	public AudioClip DropSound;
	/// <summary>
	/// How long it should take to swap two wedges.  Purely aesthetic.
	/// </summary>
	public float SwapTime;
	/// <summary>
	/// The amount a lifted wedge should be moved on the z axis so it doesn't clash with other wedges.
	/// </summary>
	public float SelectedOffset;
	/// <summary>
	/// How long it should take a selected wedge to be dropped.
	/// </summary>
	public float SelectedFadeTime;
	
	/// <summary>
	/// The StateBool holding whether the activity completion.
	/// </summary>
	public StateBool CompleteVar;
	/// <summary>
	/// The StateBools holding whether the unlock sequence has been complete.
	/// </summary>
	public StateBool[] ActiveVars;
	
	/// <summary>
	/// The default semi-random wedge order and orientations.
	/// </summary>
	public string DefaultPosition;
	/// <summary>
	/// Whether all the wedges can be orientated whichever way they like, or if only a unique one is correct.
	/// </summary>
	public bool AnyOrientation;
	
	/// <summary>
	/// The index of the currently selected wedge, or -1 if none are selected.
	/// </summary>
	private int m_nSelectedIndex;
	/// <summary>
	/// The UV corresponding with the appearance of a selected wedge.
	/// </summary>
	private SpriteUV m_CSelectedUV;
	/// <summary>
	/// The amount of currently ongoing animated transitions.  While greater than 0, the puzzle does not recieve input.
	/// </summary>
	private int m_nSwapsOngoing;
	/// <summary>
	/// A flag to make sure that OnCompleted is only called once.
	/// </summary>
	private bool m_completionFired;
	
	private static WedgeSwapPuzzle s_CInstance;

	#region Unity Functions
	void Awake()
	{
		if (s_CInstance != null)
		{
			Debug.LogWarning("Multiple instances of WedgeSwapPuzzle");
			return;
		}
		s_CInstance = this;
	}
	protected override void Start()
	{
		base.Start();
		
		if (PositionsVar.Value == null || PositionsVar.Value.Length != Tiles.Length*2)
		{
			PositionsVar.Value = DefaultPosition;
		}
		m_nSelectedIndex = -1;
		for (int i = 0; i < Tiles.Length; i++)
		{
			Tiles[i].Index = i;
			Tiles[i].Position = int.Parse(PositionsVar.Value.Substring(i*2, 2));
			
			//Align to approproate position based on position index
			Tiles[i].transform.eulerAngles = new Vector3(0, 0, 360.0f/Tiles.Length * Tiles[i].Position);
			
			ItemClickMultiplexer ItemMulti;
			ItemMulti = Tiles[i].GetComponentInChildren<ItemClickMultiplexer>();
			if(ItemMulti != null) ItemMulti.OnItemAccepted += OnTileAcceptedItem;
			
		}
	}
	#endregion

	#region Public Functions
	
	/// <summary>
	/// Called by wedges to signal that they've been selected.
	/// </summary>
	/// <param name="a_nIndex">
	/// An int representing the index of a wedge.
	/// </param>
	/// <remarks>
	/// Is entirely static to service wedges from new it hasn't established a specific connection to.
	/// </remarks>
	public static void SelectedTile(int a_nIndex)
	{
		if (s_CInstance == null)
		{
			Debug.LogWarning("No instance of WedgeSwapPuzzle exists");
		}
		else if (!s_CInstance.CompleteVar.Value)
		{
			if(a_nIndex < 0 || a_nIndex >= s_CInstance.Tiles.Length)
			{
				Debug.LogWarning("WedgeSwapWedge index out of range");
			}
			else if(s_CInstance.m_nSelectedIndex == -1)
			{
				s_CInstance.m_nSelectedIndex = a_nIndex;
				s_CInstance.Tiles[a_nIndex].Lift();
				if(s_CInstance.LiftSound != null)
				{
					AudioManager.PlaySFX(s_CInstance.LiftSound);
				}
			}
			else if(a_nIndex != s_CInstance.m_nSelectedIndex)
			{
				s_CInstance.StartCoroutine(s_CInstance.Swap(s_CInstance.Tiles[s_CInstance.m_nSelectedIndex], s_CInstance.Tiles[a_nIndex]));
				s_CInstance.m_nSelectedIndex = -1;
			}
			else
			{
				s_CInstance.m_nSelectedIndex = -1;
				s_CInstance.Tiles[a_nIndex].Drop();
				if(s_CInstance.DropSound != null)
				{
					AudioManager.PlaySFX(s_CInstance.DropSound);
				}
			}
		}
	}
	
	public void OnTileAcceptedItem(ItemClickMultiplexer acceptor, InventoryItem item)
	{
		WedgeSwapWedge from = null;
		WedgeSwapWedge to = null;
		ActionQueue queue = null;
		for(int i = 0, max = Tiles.Length; i < max; i++)
		{
			var multi = Tiles[i].GetComponentInChildren<ItemClickMultiplexer>();
			if(multi != null)
			{
				if(multi.m_specialItem == item && multi.m_actionQueue != null)
				{
					to = Tiles[i];
					queue = multi.m_actionQueue;
				}
				if(multi == acceptor)
				{
					from = Tiles[i];
				}
			}
		}
		
		if(from != null && to != null && queue != null)
		{
			SwapInstant(from, to);
			queue.StartActionQueue();
		}
	}
	
	/// <summary>
	/// Swaps the positions of two wedges with an animated transition
	/// </summary>
	/// <param name="a_CTile1">
	/// A WedgeSwapWedge to be swapped, wich is in an unstable state.
	/// </param>
	/// <param name="a_CTile2">
	/// Another WedgeSwapWedge to be swapped, wich must also be in an unstable state.
	/// </param>
	/// <remarks>
	/// Wedge stability is produced by optimisations to deal with bad dependancies on Vector3.eularAngles.
	/// Do not call this method directly.  Use the static SelectedTile function instead.
	/// </remarks>
	private IEnumerator Swap(WedgeSwapWedge a_CTile1, WedgeSwapWedge a_CTile2)
	{
		m_nSwapsOngoing++;
		var temp = a_CTile1.gameObject;
		int ignore = Layer.GetIgnore(a_CTile1.gameObject);
		a_CTile2.gameObject.layer = ignore;
		temp.layer = ignore;
		
		a_CTile2.Lift();
		if(s_CInstance.LiftSound != null)
		{
			AudioManager.PlaySFX(s_CInstance.LiftSound);
		}
		yield return new WaitForSeconds(a_CTile2.gameObject.animation.clip.length);
		
		if(SwapSound != null)
		{
			AudioManager.PlaySFX(SwapSound);
		}
		Vector3 l_vAngle1 = new Vector3(0, 0, 360.0f/Tiles.Length * a_CTile1.Position);
		Vector3 l_vAngle2 = new Vector3(0, 0, 360.0f/Tiles.Length * a_CTile2.Position);
		Vector3 l_vAngle1Dest = l_vAngle2 + new Vector3(0, 0, l_vAngle1.z < l_vAngle2.z ? 0 : 360);
		Vector3 l_vAngle2Dest = l_vAngle1 + new Vector3(0, 0, l_vAngle1.z > l_vAngle2.z ? 0 : 360);
		for(float t = 0; t < SwapTime; t += Time.deltaTime)
		{
			a_CTile1.transform.eulerAngles = Vector3.Slerp(l_vAngle1, l_vAngle1Dest, t/SwapTime);
			a_CTile2.transform.eulerAngles = Vector3.Slerp(l_vAngle2, l_vAngle2Dest, t/SwapTime);
			yield return 1;
		}
		a_CTile1.transform.eulerAngles = l_vAngle2;
		a_CTile2.transform.eulerAngles = l_vAngle1;
		
		a_CTile1.Drop();
		a_CTile2.Drop();
		if(s_CInstance.DropSound != null)
		{
			AudioManager.PlaySFX(s_CInstance.DropSound);
		}
		
		int l_nTemp = a_CTile1.Position;
		a_CTile1.Position = a_CTile2.Position;
		a_CTile2.Position = l_nTemp;
		
		var temp2 = a_CTile1.gameObject;
		var d = Layer.GetDefault(a_CTile1.gameObject);
		a_CTile2.gameObject.layer = d;
		temp2.layer = d;
		
		m_nSwapsOngoing--;
		
		//Serialize position data; make sure portraits track it;
		if(m_nSwapsOngoing == 0)
		{
			PositionsVar.Value = string.Empty;
			for(int i = 0; i < Tiles.Length; i++)
			{
				PositionsVar.Value += Tiles[i].Position.ToString("00");
			}
		}
		
		yield break;
	}
	
	/// <summary>
	/// Swaps the position of a pair of wedges without an animated transition.
	/// </summary>
	/// <param name="a_CTile1">
	/// The first WedgeSwapWedge to be swapped.
	/// </param>
	/// <param name="a_CTile2">
	/// The second WedgeSwapWedge to be swapped.
	/// </param>
	private void SwapInstant(WedgeSwapWedge a_CTile1, WedgeSwapWedge a_CTile2)
	{
		Vector3 l_vAngle1 = new Vector3(0, 0, 360.0f/Tiles.Length * a_CTile1.Position);
		Vector3 l_vAngle2 = new Vector3(0, 0, 360.0f/Tiles.Length * a_CTile2.Position);
		
		a_CTile1.transform.eulerAngles = l_vAngle2;
		a_CTile2.transform.eulerAngles = l_vAngle1;
		int l_nTemp = a_CTile1.Position;
		a_CTile1.Position = a_CTile2.Position;
		a_CTile2.Position = l_nTemp;
		
		//Serialize position data; make sure portraits track it;
		if(m_nSwapsOngoing == 0)
		{
			PositionsVar.Value = string.Empty;
			for(int i = 0; i < Tiles.Length; i++)
			{
				PositionsVar.Value += Tiles[i].Position.ToString("00");
			}
		}
	}

	private void CheckComplete()
	{
		if(!Active || m_completionFired || SkippableLockout.Active || ProfileLock.Locked) return;
		
		//rotation of discs dictates cog orientation
		int orientationCorrection = AnyOrientation ? (Tiles[0].Position + Tiles.Length)%Tiles.Length : 0;
		
		//this requires an array of discs that are in order
		for(int i = 0; i < Tiles.Length; i++)
		{
			if((Tiles[i].Position - i + Tiles.Length)%Tiles.Length != orientationCorrection) return;
		}
		
		m_completionFired = true;
		if(orientationCorrection != 0) StartCoroutine(PlaySkip());
		else StartCoroutine(OnCompleted());
	}
	
	public override void Skip()
	{
		if(m_nSwapsOngoing == 0) StartCoroutine(PlaySkip());
	}
	
	private IEnumerator PlaySkip()
	{
		for(int i = 0; i < Tiles.Length; i++)
		{
			Tiles[i].gameObject.layer = Layer.GetIgnore(Tiles[i].gameObject);
			if(i != m_nSelectedIndex) Tiles[i].Lift();
		}
		if(LiftSound != null)
		{
			AudioManager.PlaySFX(LiftSound);
		}
		yield return new WaitForSeconds(Tiles[0].gameObject.animation.clip.length);
		
		if(SwapSound != null)
		{
			AudioManager.PlaySFX(SwapSound);
		}
		
		Vector3[] origins = new Vector3[Tiles.Length];
		Vector3[] destinations = new Vector3[Tiles.Length];
		
		for(int i = 0; i < Tiles.Length; i++)
		{
			origins[i] = new Vector3(0, 0, 360.0f / Tiles.Length * Tiles[i].Position);
			destinations[i] = new Vector3(0, 0, 360.0f/Tiles.Length*i + (Tiles[i].Position < i ? 0 : 360));
		}
		
		for(
			float t = 0;
			t < SwapTime;
			t += Time.deltaTime
		)
		{
			for(int i = 0; i < Tiles.Length; i++)
			{
				Tiles[i].transform.eulerAngles = Vector3.Slerp(origins[i], destinations[i], t/SwapTime);
			}
			yield return 1;
		}
		
		for(int i = 0; i < Tiles.Length; i++)
		{
			Tiles[i].transform.eulerAngles = new Vector3(0, 0, 360.0f / Tiles.Length * i);
			Tiles[i].Drop();
		}
		if(DropSound != null)
		{
			AudioManager.PlaySFX(DropSound);
		}
		yield return new WaitForSeconds(Tiles[0].gameObject.animation.clip.length);
		
		base.Skip();
	}
	#endregion

	public override bool CanBeActive
	{
		get
		{
			foreach (StateBool v in ActiveVars)
			{
				if (v != null && !v.Value)
				{
					return false;
				}
			}
			return base.CanBeActive && (CompleteVar == null || !CompleteVar.Value);
		}	
	}

	#region Update
	protected override void Update()
	{
		if (CanBeActive)
		{
			if (!Active)
			{
				Active = true;
			}			
		}
		else
		{
			Active = false;
		}
			
		if (Active)
		{
			CheckComplete();	
		}
		
		base.Update();
	}
	#endregion
}
