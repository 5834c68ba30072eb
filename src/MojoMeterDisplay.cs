/*
 * Draws a meter as two stacked bars: a base bar for the settled value and an add bar on top for a
 * recent increase. Setting TargetValue splits the increase into m_addValueFluid, which Update
 * scales by Mathfx.Cerp01 of the elapsed fraction of m_addTime, and m_addValueFixed, the frozen
 * remainder of an interrupted animation. Update sizes both bars from these amounts and clears them
 * when the clock runs out. The Emit methods spawn a particle group that Update keeps at the add
 * bar and stops once no increase is animating.
 */
using UnityEngine;

public class MojoMeterDisplay : MonoBehaviour {
    [SerializeField]
    protected Gradient m_addColor;
    [SerializeField]
    protected GameObject m_fullBar;
    [SerializeField]
    protected GameObject m_addBar;

    [SerializeField]
    protected ParticleSystemGroup m_normalParticlePrefab;
    [SerializeField]
    protected ParticleSystemGroup m_pureParticlePrefab;
    [SerializeField]
    protected ParticleSystemGroup m_superParticlePrefab;
    [SerializeField]
    protected ParticleSystemGroup m_superPureParticlePrefab;

    [SerializeField]
    protected float m_addTime = 1;

    /// <summary>
    /// These values are fractions of the bar's full height, since Update multiplies them by
    /// m_fullScale.y.
    /// </summary>
    private float m_targetValue, m_displayedValue;
    private float m_addValueFluid, m_addValueFixed;
    private float m_addClock;

    private Vector3 m_fullScale, m_fullPosition;

    private ParticleSystemGroup m_extantParticleSystem;

    public float TargetValue {
        get {
            return m_targetValue;
        }
        set {
            m_targetValue = value;
            if (TargetValue > DisplayedValue) {
                // When a new increase arrives mid-animation, the part of the old increase still
                // drawn is frozen into m_addValueFixed and the rest is carried into the new fluid
                // amount. For example, going from 0.5 to 0.7 with nothing animating gives rest 0,
                // carry 0 and fluid 0.2, so Update draws a 0.5 base bar with a 0.2 add bar on top.
                float rest = m_addValueFluid * Mathfx.Cerp01(1, 0, m_addClock / m_addTime); //That will be the size of the bar now.
                float carry = m_addValueFluid - rest;

                m_addValueFixed += rest;
                m_addValueFluid = TargetValue - DisplayedValue + carry;
                // Resetting the clock restarts both the add animation and its colour.
                m_addClock = 0;
                DisplayedValue = TargetValue;
            } else {
                // A decrease is shown at once, without any add animation.
                DisplayedValue = TargetValue;
            }
        }
    }

    public bool Counting {
        get { return m_addValueFluid > 0; }
    }

    private float DisplayedValue {
        get {
            return m_displayedValue;
        }
        set {
            m_displayedValue = value;
        }
    }

    /// <summary>
    /// Jumps to a value without touching the add amounts, so no new animation starts.
    /// </summary>
    public void SetValue(float value) {
        m_targetValue = m_displayedValue = value;
    }

    /// <summary>
    /// Each emit stops the previous group's emission rather than destroying it, then spawns a new
    /// instance; removing the old one is left to that group's own autodestruct setting.
    /// </summary>
    public void EmitNormal() {
        if (m_extantParticleSystem) {
            m_extantParticleSystem.enableEmission = false;
            m_extantParticleSystem.Stop();
        }
        m_extantParticleSystem = Instantiate(m_normalParticlePrefab)
                as ParticleSystemGroup;
    }

    public void EmitPure() {
        if (m_extantParticleSystem) {
            m_extantParticleSystem.enableEmission = false;
            m_extantParticleSystem.Stop();
        }

        m_extantParticleSystem = Instantiate(m_pureParticlePrefab)
                as ParticleSystemGroup;
    }

    public void EmitSuper() {
        if (m_extantParticleSystem) {
            m_extantParticleSystem.enableEmission = false;
            m_extantParticleSystem.Stop();
        }

        m_extantParticleSystem = Instantiate(m_superParticlePrefab)
                as ParticleSystemGroup;
    }

    public void EmitSuperPure() {
        if (m_extantParticleSystem) {
            m_extantParticleSystem.enableEmission = false;
            m_extantParticleSystem.Stop();
        }

        m_extantParticleSystem = Instantiate(m_superPureParticlePrefab)
                as ParticleSystemGroup;
    }

    /// <summary>
    /// Update sizes and places both bars from this cached scale and position, so they must be
    /// captured before the bar is first resized.
    /// </summary>
    private void Start() {
        m_fullScale = m_fullBar.transform.localScale;
        m_fullPosition = m_fullBar.transform.localPosition;
    }

    private void Update() {
        // The base bar shows the part of the value not covered by the add amounts, and its centre
        // moves by half the change in height so its bottom edge stays where the full-size bar's
        // bottom was.
        float emptyProportion = DisplayedValue -
            (m_addValueFluid + m_addValueFixed);

        float emptySize = m_fullScale.y * emptyProportion;

        m_fullBar.transform.localScale = new Vector3(
            m_fullScale.x, emptySize, m_fullScale.z);
        m_fullBar.transform.localPosition = new Vector3(
            m_fullPosition.x, m_fullPosition.y - m_fullScale.y / 2 + emptySize / 2, m_fullPosition.z);

        float addSize = Mathfx.Cerp01(1, 0, m_addClock / m_addTime);
        float addFullSize = m_fullScale.y * (addSize * m_addValueFluid + m_addValueFixed);
        m_addBar.transform.localScale = new Vector3(m_fullScale.x, addFullSize, m_fullScale.z);
        // The add bar's centre is half of both heights above the base bar's centre, so it sits
        // directly on top of it.
        m_addBar.transform.localPosition = new Vector3(
            m_fullPosition.x,
            m_fullBar.transform.localPosition.y + (emptySize + addFullSize) / 2,
            m_fullPosition.z);

        if (m_addValueFluid > 0) {
            m_addClock += Time.deltaTime;

            // Once the clock reaches m_addTime, both add amounts are cleared; this makes Counting
            // false and lets the base bar grow to the full displayed value.
            if (m_addClock >= m_addTime) {
                m_addValueFixed = m_addValueFluid = 0;
            }

            m_addBar.renderer.material.color = m_addColor.Evaluate(m_addClock / m_addTime);
        }

        if (m_extantParticleSystem) {
            // Emission stops as soon as no increase is animating, but the group keeps following a
            // point half a local unit above the add bar's origin.
            if (m_addValueFluid == 0) {
                m_extantParticleSystem.enableEmission = false;
                m_extantParticleSystem.Stop();
            }
            m_extantParticleSystem.transform.position =
                m_addBar.transform.TransformPoint(new Vector3(0, 0.5f, 0));
        }
    }
}
