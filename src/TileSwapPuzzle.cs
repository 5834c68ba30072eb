/*
 * A puzzle where the player swaps pairs of tiles until each tile sits in its home slot. Tiles call
 * the static SelectedTile, which acts on a single registered instance: the first call lifts a tile
 * and shows a selection marker, a call on another tile starts an animated Swap, and a repeat call
 * on the same tile drops it back. The arrangement is stored in PositionsVar as two digits per
 * tile; it is restored in Start and rewritten when the last running swap finishes, after which
 * CheckComplete tests whether every tile is home. Skip snaps the tiles into their solved places
 * before the base skip runs.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Activity/Tile Swap/Puzzle")]
public class TileSwapPuzzle : Puzzle
{
    /// <summary>
    /// Only the first instance to wake is registered; later ones only log a warning and are never
    /// reached by SelectedTile.
    /// </summary>
    private static TileSwapPuzzle s_CInstance;

    public TileSwapTile[] Tiles;
    public StateString PositionsVar;
    public AudioClip SwapSound;
    public float SwapTime;
    public GameObject Selected;
    public float SelectedOffset;
    public float SelectedFadeTime;
    public StateBool CompleteVar;
    public StateBool[] ActiveVars;

    /// <summary>
    /// Fallback arrangement, in the same two-digits-per-tile format as PositionsVar.
    /// </summary>
    public string DefaultPosition;

    /// <summary>
    /// -1 means no tile is selected.
    /// </summary>
    private int m_nSelectedIndex;
    /// <summary>
    /// Counts swap coroutines still animating; state is saved and completion checked only when this
    /// drops to zero.
    /// </summary>
    private int m_swapsOngoing;

    private void Awake()
    {
        if (s_CInstance != null)
        {
            Debug.LogWarning("Multiple instances of TileSwapPuzzle");
        }
        else
        {
            s_CInstance = this;
        }
    }

    protected bool SelectedVisible
    {
        set
        {
            Selected.SetActive(value);
        }
    }

    protected override void Start()
    {
        base.Start();

        // A saved value whose length isn't two characters per tile is replaced, e.g. four tiles
        // need eight characters such as "03010200".
        if (PositionsVar.Value == null || PositionsVar.Value.Length != Tiles.Length * 2)
        {
            PositionsVar.Value = DefaultPosition;
        }

        m_nSelectedIndex = -1;

        // Scene positions are captured before any tile moves, so slot i is where tile i was placed
        // in the scene; tile i is then moved to the slot named by its Position.
        Vector3[] l_positions = new Vector3[Tiles.Length];

        for (int i = 0; i < Tiles.Length; i++)
        {
            Tiles[i].Index = i;
            l_positions[i] = Tiles[i].transform.position;
            Tiles[i].Position = System.Int32.Parse(PositionsVar.Value.Substring(i * 2, 2));
        }

        for (int i = 0; i < Tiles.Length; i++)
        {
            Tiles[i].transform.position = l_positions[Tiles[i].Position];
        }

        SelectedVisible = false;
    }


    public static void SelectedTile(int a_nIndex)
    {
        if (s_CInstance == null)
        {
            Debug.LogWarning("No instance of TileSwapPuzzle exists");
            return;
        }

        if (s_CInstance.CompleteVar.Value)
        {
            return;
        }

        if (a_nIndex < 0 || a_nIndex >= s_CInstance.Tiles.Length)
        {
            Debug.LogWarning("TileSwapTile index out of range");
        }
        else if (s_CInstance.m_nSelectedIndex == -1)
        {
            s_CInstance.m_nSelectedIndex = a_nIndex;
            // A selected tile is moved 500 units along negative z, and every path that deselects
            // it moves it back by the same amount.
            s_CInstance.Tiles[a_nIndex].transform.position += Vector3.forward * -500;
            s_CInstance.Selected.transform.position = s_CInstance.Tiles[a_nIndex].transform.position + Vector3.forward * s_CInstance.SelectedOffset;
            s_CInstance.SelectedVisible = true;
        }
        else if (a_nIndex != s_CInstance.m_nSelectedIndex)
        {
            // The selection is cleared at once, so further clicks can start a new selection while
            // this swap animates.
            s_CInstance.SelectedVisible = false;
            s_CInstance.StartCoroutine(s_CInstance.Swap(s_CInstance.Tiles[s_CInstance.m_nSelectedIndex], s_CInstance.Tiles[a_nIndex]));
            s_CInstance.m_nSelectedIndex = -1;
        }
        else
        {
            s_CInstance.m_nSelectedIndex = -1;
            s_CInstance.SelectedVisible = false;
            s_CInstance.Tiles[a_nIndex].transform.position += Vector3.forward * 500;
        }
    }

    /// <summary>
    /// The first tile is still offset by -500 from its selection; the second is given the same
    /// offset so both orbit their midpoint in one plane.
    /// </summary>
    private IEnumerator Swap(TileSwapTile a_CTile1, TileSwapTile a_CTile2)
    {
        if (SwapSound != null)
        {
            AudioManager.PlaySFX(SwapSound);
        }

        m_swapsOngoing++;

        // Swap layers first so that further inputs while this is happening doesn't cause multiple collisions
        GameObject l_temp = a_CTile1.gameObject;
        int layer = Layer.GetIgnore(a_CTile1.gameObject);
        a_CTile2.gameObject.layer = layer;
        l_temp.layer = layer;

        // Positions are exchanged before the animation runs, so the saved state reflects the swap
        // as soon as it finishes.
        int l_nTemp = a_CTile1.Position;
        a_CTile1.Position = a_CTile2.Position;
        a_CTile2.Position = l_nTemp;

        // Goals come from the current transforms: tile 1 ends where tile 2 stands, and tile 2 ends
        // where tile 1 stood with its 500 offset removed.
        Vector3 l_vTile1Goal = a_CTile2.transform.position;
        Vector3 l_vTile2Goal = a_CTile1.transform.position + Vector3.forward * 500;

        a_CTile2.transform.position += Vector3.forward * -500;
        Vector3 l_vMidpoint = 0.5f * (a_CTile1.transform.position + a_CTile2.transform.position);

        float l_fElapsed = 0;
        while (l_fElapsed < SwapTime)
        {
            yield return 1;

            // Each frame both tiles orbit the midpoint at 180/SwapTime degrees per second, about
            // half a turn in total; e.g. SwapTime 0.5 gives 360 degrees per second. Resetting
            // rotation keeps the tiles upright as they orbit.
            a_CTile1.transform.RotateAround(l_vMidpoint, Vector3.forward, 180 / SwapTime * Time.deltaTime);
            a_CTile2.transform.RotateAround(l_vMidpoint, Vector3.forward, 180 / SwapTime * Time.deltaTime);

            a_CTile1.transform.rotation = Quaternion.identity;
            a_CTile2.transform.rotation = Quaternion.identity;
            l_fElapsed += Time.deltaTime;
        }

        // Exact goals are set because the per-frame steps don't add up to exactly half a turn.
        a_CTile1.transform.position = l_vTile1Goal;
        a_CTile2.transform.position = l_vTile2Goal;

        a_CTile1.Align();
        a_CTile2.Align();

        // Reenable the collisions
        l_temp = a_CTile1.gameObject;
        layer = Layer.GetDefault(a_CTile1.gameObject);
        a_CTile2.gameObject.layer = layer;
        l_temp.layer = layer;

        m_swapsOngoing--;
        // Only the last swap to finish saves, so overlapping swaps produce one write. Each
        // Position is written as two digits, e.g. 3 becomes "03", which is the format Start
        // parses.
        if (m_swapsOngoing == 0)
        {
            PositionsVar.Value = string.Empty;
            for (int i = 0; i < Tiles.Length; i++)
            {
                PositionsVar.Value += Tiles[i].Position.ToString("00");
            }

            CheckComplete();
        }
    }

    protected virtual void CheckComplete()
    {
        for (int i = 0; i < Tiles.Length; i++)
        {
            // Solved means tile i holds slot i.
            if (Tiles[i].Position != i)
            {
                return;
            }
        }

        StartCoroutine(OnCompleted());
    }

    public override void Skip()
    {
        // Skip does nothing while any swap is animating.
        if (m_swapsOngoing == 0)
        {
            if (m_nSelectedIndex != -1)
            {
                Tiles[m_nSelectedIndex].transform.position += Vector3.forward * 500;
                m_nSelectedIndex = -1;
                SelectedVisible = false;
            }

            Vector3[] positions = new Vector3[Tiles.Length];

            for (int i = 0; i < Tiles.Length; i++)
            {
                // Each tile's current spot is filed under its Position, and then tile i is moved
                // to the spot filed under i, which puts every tile in its home slot.
                positions[Tiles[i].Position] = Tiles[i].transform.position;
            }

            for (int i = 0; i < Tiles.Length; i++)
            {
                Tiles[i].transform.position = positions[i];
            }

            base.Skip();
        }
    }

    public override bool CanBeActive
    {
        get
        {
            // The puzzle is inactive while the base says so, while any non-null ActiveVars entry
            // is false, or once CompleteVar is set.
            if (!base.CanBeActive)
            {
                return false;
            }

            foreach (StateBool var in ActiveVars)
            {
                if (var != null)
                {
                    if (!var.Value)
                    {
                        return false;
                    }
                }
            }

            return CompleteVar == null || !CompleteVar.Value;
        }
    }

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

        base.Update();
    }
}
