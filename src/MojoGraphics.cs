/*
 * Switches every instance's Sprite UV between the UV it started with and an alternate one whenever
 * the shared static flag flips, through a static event that each instance joins in Awake and
 * leaves in OnDestroy.
 */
using UnityEngine;

/// <summary>
/// This exists to simplify swapping graphical elements.
/// </summary>
[RequireComponent(typeof(Sprite))]
public class MojoGraphics : MonoBehaviour {
    private static bool m_useAltGraphics;
    protected static event System.Action OnGraphicChange;


    public static bool UseAltGraphics {
        get { return m_useAltGraphics; }
        set {
            // The event fires only on an actual change of value.
            if (m_useAltGraphics != value) {
                m_useAltGraphics = value;
                if (OnGraphicChange != null) {
                    OnGraphicChange();
                }
            }
        }
    }

    [SerializeField]
    protected SpriteUV m_altSpriteUV;

    protected SpriteUV m_originalSpriteUV;

    protected void Awake() {
        m_originalSpriteUV = GetComponent <Sprite>().m_spriteUV;
        OnGraphicChange += GraphicChange;
        // Applies the alternate UV at once if the flag was already set before this object woke.
        if (m_useAltGraphics) {
            GraphicChange();
        }
    }

    protected void OnDestroy() {
        OnGraphicChange -= GraphicChange;
    }

    protected void GraphicChange() {
        if (UseAltGraphics) {
            GetComponent<Sprite>().SetSpriteUV(m_altSpriteUV);
        } else {
            GetComponent<Sprite>().SetSpriteUV(m_originalSpriteUV);
        }
    }
}
