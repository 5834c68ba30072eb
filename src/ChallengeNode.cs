/*
 * Models a graph of challenges in which a node becomes complete when every watched state variable
 * passes its check, and a node can be started once all of its prerequisite nodes are complete.
 * Each node subscribes itself to StateManager for its completer variables, so any change to one of
 * them re-runs OnStateChange and recomputes Complete. Links are stored in both directions. Hint
 * searches can therefore walk forwards through children or backwards through prerequisites, and
 * ForceComplete can drive prerequisites to completion before setting this node's own variables.
 */
using System.Collections.Generic;

public class ChallengeNode : IStateListener
{
    /// <summary>
    /// One checker per completer; all of them must pass for Complete to become true.
    /// </summary>
    private List<StateVariableChecker> m_checks;
    private List<ChallengeNode> m_prerequisites;
    private List<ChallengeNode> m_children;

    public ChallengeNode(string name)
    {
        Name = name;
        m_checks = new List<StateVariableChecker>();
        m_prerequisites = new List<ChallengeNode>();
        m_children = new List<ChallengeNode>();
    }

    public string Name { get; private set; }

    public string Location { get; set; }

    public string Hint 
    { 
        get 
        { 
            return LocalText.Get(Stringx.InterpretEscapeStrings(HintKey));
        } 
    }

    public string HintKey { protected get; set; }

    public string Task 
    { 
        get 
        { 
            if (TaskKey != null)
            {
                return LocalText.Get(Stringx.InterpretEscapeStrings(TaskKey));
            }
            return string.Empty;
        } 
    }

    public string TaskKey { protected get; set; }

    public bool Complete { get; private set; }

    public List<ChallengeNode> Prerequisites
    {
        get
        {
            return m_prerequisites;
        }
    }

    public List<ChallengeNode> Children
    {
        get
        {
            return m_children;
        }
    }

    public List<string> Vars
    {
        get
        {
            List<string> vars = new List<string>();
            foreach (StateVariableChecker check in m_checks)
            {
                // Relevant returns the bool variable if one is set, otherwise the int, so each
                // entry is that variable's asset name.
                vars.Add(check.Relevant().name);
            }
            return vars;
        }
    }

    /// <summary>
    /// Links both ways: n gains this node as a child and this node gains n as a prerequisite, which
    /// the forwards and backwards searches both rely on.
    /// </summary>
    public void AddPrerequisite(ChallengeNode n)
    {
        n.m_children.Add(this);
        m_prerequisites.Add(n);
    }

    public void AddCompleter(StateBool sb)
    {
        m_checks.Add(new StateVariableChecker(sb));
        // Subscribing makes every change to the variable call OnStateChange, so Complete stays
        // current; it stays false until the first notification arrives.
        StateManager.Subscribe(sb, this);
    }

    public void AddCompleter(StateInt si, int meetOrExceed)
    {
        m_checks.Add(new StateVariableChecker(si, meetOrExceed));
        StateManager.Subscribe(si, this);
    }

    /// <summary>
    /// Returns true when there are no prerequisites, because Exists on an empty list is false.
    /// </summary>
    public bool PrerequisitesComplete()
    {
        return !(m_prerequisites.Exists(delegate(ChallengeNode n) { return !n.Complete; /* Find the one that isn't complete. */ }));
    }

    public void OnStateChange()
    {
        // Stops at the first failing check.
        bool complete = true;
        foreach (StateVariableChecker check in m_checks)
        {
            if (!check.Check())
            {
                complete = false;
                break;
            }
        }
        if (complete != Complete) // Avoid double-triggering
        {
            Complete = complete;
        }
    }

    /// <summary>
    /// Depth-first search towards later challenges. An incomplete node whose prerequisites are all
    /// complete is returned. An incomplete node with unfinished prerequisites returns null without
    /// looking at its children. A complete node searches its children in order. The shared seen set
    /// stops revisits in cycles or diamonds. Example: in the chain A then B then C with only A
    /// complete, A passes to B, whose prerequisite A is done, so B is returned.
    /// </summary>
    public ChallengeNode GetForwardsChallenge(HashSet<ChallengeNode> seen = null)
    {
        if (seen == null)
        {
            seen = new HashSet<ChallengeNode>();
        }
        if (seen.Contains(this))
        {
            return null;
        }
        seen.Add(this);
        if (!Complete) // We're incomplete, can we do this node?
        {
            if (PrerequisitesComplete())
            {
                return this;
            }
        }
        else
        {
            // If not, do one of our children have something to do?
            foreach (ChallengeNode c in m_children)
            {
                ChallengeNode node = c.GetForwardsChallenge(seen);
                if (node != null)
                {
                    return node;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Searches back towards earlier work. A complete node yields null and a ready incomplete node
    /// yields itself; otherwise each prerequisite is searched in order. Example: in the chain A
    /// then B then C with nothing complete, C recurses to B and then to A, which has no
    /// prerequisites and is returned.
    /// </summary>
    public ChallengeNode GetBackwardsChallenge(HashSet<ChallengeNode> seen = null)
    {
        if (seen == null)
        {
            seen = new HashSet<ChallengeNode>();
        }
        if (seen.Contains(this))
        {
            return null;
        }
        seen.Add(this);
        if (!Complete) // We're incomplete, can we do this node?
        {
            if (PrerequisitesComplete())
            {
                return this;
            }
            else
            {
                // If not, do one of our co-parents have something to do?
                foreach (ChallengeNode c in m_prerequisites)
                {
                    ChallengeNode node = c.GetBackwardsChallenge(seen);
                    if (node != null)
                    {
                        return node;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Completes prerequisites first, recursively, then sets each checked variable to a passing
    /// value. Those setters notify subscribers, which is how Complete gets updated. Nothing happens
    /// if the node is already complete.
    /// </summary>
    public void ForceComplete()
    {
        if (!Complete)
        {
            foreach (ChallengeNode prereq in Prerequisites)
            {
                prereq.ForceComplete();
            }
            foreach (StateVariableChecker varcheck in m_checks)
            {
                if (varcheck.m_bool != null)
                {
                    varcheck.m_bool.Value = true;
                }
                if (varcheck.m_int != null)
                {
                    // Sets the int to exactly its threshold, the smallest value that passes the >=
                    // check.
                    varcheck.m_int.Value = varcheck.m_meetOrExceed;
                }
            }
        }
    }
}
