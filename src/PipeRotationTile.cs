using System.Collections;
using UnityEngine;

/// <summary>
/// The rotatable tile in the puzzle - behavior effects the puzzle flow.
/// </summary>
public class PipeRotationTile : PipeRotationPiece {
    /// <summary>
    /// Defines a direction this tile can connect to/from, and what particles play there.
    /// One item for each side this pipe can link to or from.
    /// </summary>
    public PipeRotationTileDirection[] Directions;
    /// <summary>
    /// Sprite to rotate.
    /// </summary>
    public Sprite Visual;
    /// <summary>
    /// Frames for the "spin" animation.
    /// </summary>
    public SpriteSequence Frames;
    /// <summary>
    /// Play when you turn the pipe.
    /// </summary>
    public AudioClip TurnSound;
    /// <summary>
    /// Which pips this one is connected to - order should match Directions:
    /// Neighbours[0] should check its other sides starting with Directions[0]
    /// </summary>
    public PipeRotationPiece[] Neighbours;
    /// <summary>
    /// The transform object that should be rotated by the turning animation (not the visual).
    /// </summary>
    public Transform RotateObject;
    /// <summary>
    /// How long (seconds) it takes to rotate this pipe 1 tile.
    /// </summary>
    public float TurnTime;
    /// <summary>
    /// Which direction data is flowing in from - only turns on this pipe if its on and if data comes from the direction it's pointing at.
    /// </summary>
    private int m_nIncomingDirection;
    /// <summary>
    /// When turned on, send data to appropriate pipes.
    /// </summary>
    protected override void OnChanged() {
        if (On) {
            for (int i = 0; i < Directions.Length; ++i) {
                if (Directions[i].Connected) {
                    if (i == m_nIncomingDirection) {
                        foreach (ParticleSystem P in Directions[i].Bubbles) {
                            P.Play();
                        }
                    } else {
                        int nDirToSend = (i + Position) % Sides;
                        if (Neighbours.Length > nDirToSend && Neighbours[nDirToSend] != null) {
                            Neighbours[nDirToSend].TryTurnOn((nDirToSend + Sides / 2) % Sides);
                        }
                    }
                }
            }
        } else {
            m_nIncomingDirection = -1;
            foreach (PipeRotationTileDirection P in Directions) {
                foreach (ParticleSystem PS in P.Bubbles) {
                    PS.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Passed from another pipe that is turned on - see if I can be on too!
    /// </summary>
    /// <param name="a_nDirection"></param>
    public override void TryTurnOn(int a_nDirection) {
        if (On || Invisible) return;
        int nConnection = (a_nDirection - Position + Sides) % Sides;
        if (Directions.Length > nConnection && Directions[nConnection] != null && Directions[nConnection].Connected) {
            m_nIncomingDirection = nConnection;
            On = true;
        }
    }

    /// <summary>
    /// position state variable controlling rotation of the tile
    /// </summary>
    private int m_nPosition;
    public int Position {
        get { return m_nPosition; }
        set {
            if (value != m_nPosition) {
                m_nPosition = value;
                Visual.SetSpriteUV(Frames.sprites[Position * Frames.sprites.Length / Sides]);
                RotateObject.eulerAngles = new Vector3(0, 0, -360.0f / Sides * m_nPosition);
            }
        }
    }
    /// <summary>
    /// How many sides this tile has (Directions.Length)
    /// </summary>
    public int Sides {
        get { return Directions.Length; }
    }
    private Appearance m_CAppearance;
    private bool m_bLastInvisible;

    /// <summary>
    /// Get appearance controller for invisibility
    /// </summary>
    void Start() {
        m_CAppearance = Appearance.FindController(transform);
        m_bLastInvisible = Invisible;
    }

    /// <summary>
    /// Check for change in invisibility state, and restart puzzle if it's changed
    /// </summary>
    void Update() {
        if (Invisible != m_bLastInvisible) {
            Puzzle.TurnOff();
            Puzzle.TurnOn();
        }
        m_bLastInvisible = Invisible;
    }

    /// <summary>
    /// Am I invisible?  Then no point in turning me on.
    /// </summary>
    private bool Invisible {
        get { return m_CAppearance != null && !m_CAppearance.CurrentAppearance().Visible; }
    }

    public void OnInputDown() {
        if (!m_CAppearance || m_CAppearance.CurrentAppearance().Visible) {
            if (TurnSound != null) {
                AudioManager.PlaySFX(TurnSound);
            }
            StartCoroutine(Turn());
        }
    }

    /// <summary>
    /// Do animation frames, then incremenet position (once done).
    /// </summary>
    /// <returns></returns>
    private IEnumerator Turn() {
        float l_fWedge = -360.0f / Sides;
        int l_nFrames = Frames.sprites.Length / Sides;
        float t = 0.0f;
        while (t < TurnTime) {
            RotateObject.eulerAngles = new Vector3(0, 0, l_fWedge * (Position + t / TurnTime));
            int l_nNext = l_nFrames * Position + (int)(l_nFrames * t / TurnTime);
            if (Visual.m_spriteUV != Frames.sprites[l_nNext]) {
                Visual.SetSpriteUV(Frames.sprites[l_nNext]);
            }
            yield return 1;
            t += Time.deltaTime;
        }
        m_nPosition = (Position + 1) % Sides;
        RotateObject.eulerAngles = new Vector3(0, 0, l_fWedge * Position);
        Visual.SetSpriteUV(Frames.sprites[Position * l_nFrames]);

        Puzzle.TurnOff();
        Puzzle.TurnOn();
    }
}
