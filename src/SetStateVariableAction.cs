using System.Collections;
using UnityEngine;

// -----------------------------------------------------------------
/// \brief  Action to set a state variable of the Profile.
[AddComponentMenu( "" )]
public class SetStateVariableAction : Action {

    // Public variables
    public StateVariableSetter  m_setter;   ///< The variable to set, and how.


    // Public Properties
    public override string ActionName
    {
        get
        {
            return "Set State Variable";
        }
    }

    public override ProfileLockRequirement LockRequirement
    {
        get
        {
            return ProfileLockRequirement.Requires;
        }
    }


    // Action Overrides

    protected override IEnumerator _StartAction( ActionProcessor processor )
    {
        m_setter.Go();
        yield break;
    }

    public override Coroutine Skip(ActionProcessor processor)
    {
        m_setter.Go();
        return null;
    }
}
