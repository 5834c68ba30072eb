/*
 * Activates or deactivates a target object; the display name reflects which, and skipping runs the
 * same action, so the target ends in the same state either way.
 */
using System.Collections;

public class SetActiveAction : Action
{
    public UnityEngine.GameObject m_target;
    public bool m_active;

    public SetActiveAction() {}

    public override string ActionName
    {
        get
        {
            return m_active ? "Set Active" : "Set Inactive";
        }
    }

    protected override IEnumerator _StartAction(ActionProcessor processor)
    {
        m_target.SetActive(m_active);
        yield break;
    }

    public override UnityEngine.Coroutine Skip(ActionProcessor processor)
    {
        return StartAction(processor);
    }
}
