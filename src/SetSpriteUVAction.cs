/*
 * Changes a sprite's displayed coordinates, either at once or as a fade over m_time; skipping,
 * whether before or during play, jumps straight to the final coordinates.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu( "" )]
public class SetSpriteUVAction : Action
{
    public Sprite   m_target;
    public SpriteUV m_uv;
    public float    m_time;

    public override string ActionName
    {
        get
        {
            return "Set Sprite UV";
        }
    }

    protected override IEnumerator _StartAction(ActionProcessor processor)
    {
        // A time of zero or less sets the coordinates at once with no fade.
        if ( m_time > 0 )
        {
            // Without waiting, the fade is still started but the action finishes immediately.
            if ( Waits )
                yield return m_target.FadeToSpriteUV( m_uv, m_time );
            else
                m_target.FadeToSpriteUV( m_uv, m_time );
        }
        else
            m_target.SetSpriteUV( m_uv );
    }

    public override void SkipWhilePlaying(ActionProcessor processor)
    {
        m_target.SetSpriteUV( m_uv );
    }

    public override Coroutine Skip(ActionProcessor processor)
    {
        m_target.SetSpriteUV( m_uv );
        return null;
    }
}
