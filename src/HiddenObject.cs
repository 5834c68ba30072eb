/*
 * Represents a findable sprite in a hidden-object scene. It is shown only while not yet found and
 * while its inherited controller state allows it. Setting Found re-evaluates visibility, and
 * switching between shown and hidden changes the layer and the renderer and, when the scene is
 * active, refreshes its label. A press hands the object to HiddenObjectScene.
 */
using UnityEngine;
using System;

[AddComponentMenu("Activity/Hidden Object Scene/Hidden Object")]
[RequireComponent(typeof(Sprite))]
[RequireComponent(typeof(Animation))]
public class HiddenObject : MetaStateActivated
{
    public string m_name;

    private bool m_found;

    public string PrettyName
    {
        get { return m_name; }
    }

    public int ChosenIndex
    {
        get;
        set;
    }

    public bool Found
    {
        get { return m_found; }
        set
        {
            // The setter re-runs the visibility check even when the value is unchanged.
            m_found = value;
            OnMetaStateChange();
        }
    }

    public void OnInputDown()
    {
        if (HiddenObjectScene.IsActive)
        {
            HiddenObjectScene.GetObject(this);
        }
    }

    public override void OnMetaStateChange()
    {
        // Set active state
        bool newActive = (!Found) && (Controller == null || m_info[Controller.State].val);
        // The !m_initialized check forces the first evaluation, called from Start, to apply even
        // when the state already matches.
        if (newActive != Active || !m_initialized)
        {
            Active = newActive;
            m_initialized = true;
            if (Active)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }
    }

    protected override void Start()
    {
        OnMetaStateChange();
    }

    protected override void Activate()
    {
        Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
        renderer.enabled = true;
        if (HiddenObjectScene.IsActive)
        {
            HiddenObjectScene.UpdateLabel(this);
        }
    }

    protected override void Deactivate()
    {
        Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
        renderer.enabled = false;
        if (HiddenObjectScene.IsActive)
        {
            HiddenObjectScene.UpdateLabel(this);
        }
    }
}
