/*
 * Sets whether a lightning effect flashes on its own and can trigger one flash at once; running
 * and skipping apply the same settings, so the result does not depend on which happens.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu( "" )]
public class LightningControlAction : Action
{
    public Lightning m_lightning;
    public bool      m_flashImmediate;
    public bool      m_autoFlash;

    public override string ActionName
    {
        get
        {
            return "Control Lightning";
        }
    }

    protected override IEnumerator _StartAction(ActionProcessor processor)
    {
        m_lightning.m_autoFlash = m_autoFlash;

        // The immediate flash is separate from the auto-flash setting just copied, so both can
        // apply.
        if ( m_flashImmediate )
        {
            m_lightning.Flash();
        }

        yield break;
    }

    public override Coroutine Skip(ActionProcessor processor)
    {
        m_lightning.m_autoFlash = m_autoFlash;

        if ( m_flashImmediate )
        {
            m_lightning.Flash();
        }

        return null;
    }
}
