using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")]
public class StateManager : MonoBehaviour, IProfileData
{
    // Externally visible members
    public StateVariable[] m_allVars;
    public StateInt m_profileHOSeedVar;
    public StateString m_profileLocationVar;


    // Internal members
    private static Dictionary<string, StateVariable> m_varsByName;
    private static Dictionary<StateVariable, List<IStateListener>> m_listeners;
    private static bool m_batchNotifications = false;
    private static HashSet<IStateListener> m_batchedListeners = null;
    private static StateManager m_instance;

    public static bool Loaded
    {
        get { return m_instance != null; }
    }

    public static bool Loading { get; private set; }

    public static StateVariable FindVariable(string name)
    {
        if (m_varsByName.ContainsKey(name.ToLower()))
        {
            return m_varsByName[name.ToLower()];
        }
        return null;
    }

    public static void ResetState()
    {
        StartBatching();
        foreach (StateVariable v in m_instance.m_allVars)
        {
            v.Reset();
        }
        EndBatching();
    }

    public static void LoadStateArray(string[] stateStrings)
    {
        Loading = true;
        StartBatching();
        HashSet<StateVariable> loaded = new HashSet<StateVariable>();
        foreach (string rawpair in stateStrings)
        {
            string[] parts = rawpair.Split('\t');
            if (parts.Length < 2)
            {
                Debug.LogWarning(rawpair + " lacks a value and could not be loaded.");
                continue;
            }
            StateVariable svar = FindVariable(parts[0]);
            if (svar != null)
            {
                svar.Deserialize(parts[1]);
                loaded.Add(svar);
            }
            else
            {
                Debug.LogWarning("The state variable " + parts[0] + " was not found");
            }
        }
        EndBatching();
        Loading = false;
        if (stateStrings.Length > 0)
        {
            // We must have loaded it before if we have something
            foreach (StateVariable sv in m_instance.m_allVars)
            {
                if (!loaded.Contains(sv))
                {
                    Debug.LogWarning("The state variable " + sv.name + " was not set on load");
                }
            }
        }
        else
        {
            OneTimeSetup();
        }
    }

    public static string[] GetStateArray()
    {
        string[] vars = new string[m_instance.m_allVars.Length];
        for (int i = 0; i < vars.Length; i++)
        {
            StateVariable sv = m_instance.m_allVars[i];
            vars[i] = sv.name + '\t' + sv.Serialize();
        }
        return vars;
    }

    public static void OneTimeSetup()
    {
        m_instance.m_profileHOSeedVar.Value = Random.Range(0, 32000);
    }

    /// <summary> Get a notification when a state variable changes. </summary>
    public static void Subscribe(StateVariable variable, IStateListener subscriber)
    {
        if (variable == null)
        {
            Debug.LogError("Cannot subscribe to null variable, " + subscriber.ToString());
            return;
        }
        if (!m_listeners.ContainsKey(variable))
        {
            m_listeners[variable] = new List<IStateListener>();
        }
        if (!m_listeners[variable].Contains(subscriber))
        {
            m_listeners[variable].Add(subscriber);
        }
    }

    /// <summary> Stop getting a notification when a state variable changes. </summary>
    public static void Unsubscribe(StateVariable variable, IStateListener unsubscriber)
    {
        if (variable == null)
        {
            Debug.LogError("Cannot unsubscribe from null variable, " + unsubscriber.ToString());
            return;
        }
        if (m_listeners.ContainsKey(variable))
        {
            m_listeners[variable].Remove(unsubscriber);
        }
    }

    /// <summary> Batch subscribers so any that are notified of multiple changes are notified only once. </summary>
    public static void StartBatching()
    {
        if (m_batchNotifications)
        {
            Debug.LogError("Cannot nest batches");
        }
        else
        {
            m_batchNotifications = true;
            m_batchedListeners = new HashSet<IStateListener>();
        }
    }

    /// <summary> Deliver/flush the notifications to subscribers that were batched. </summary>
    public static void EndBatching()
    {
        m_batchNotifications = false;
        // Extract the set of batched listeners
        IStateListener[] notifying = new IStateListener[m_batchedListeners.Count];
        m_batchedListeners.CopyTo(notifying);
        m_batchedListeners.Clear();
        // Notify all the listeners, now that m_batchNotifications is cleared
        // (must be careful to clear prior to copying, this way new changes are notified individually)
        foreach (IStateListener subscriber in notifying)
        {
            subscriber.OnStateChange();
        }
    }

    public static void NotifySubscribers(StateVariable svar)
    {
        if (m_listeners != null && m_listeners.ContainsKey(svar))
        {
            // Immunize the loop against changing IStateListener collection by copying it
            IStateListener[] calling = new IStateListener[m_listeners[svar].Count];
            m_listeners[svar].CopyTo(calling);

            foreach (IStateListener subscriber in calling)
            {
                if (m_batchNotifications)
                {
                    m_batchedListeners.Add(subscriber);
                }
                else
                {
                    // We have to use OnStateChange(), not any function with more "friendly" names to audit the listener
                    // A StateManager.Batch function is not practical since any one of params could alter the state of other StateVariables
                    // Therefore, we cannot rely on the functions to be pure, and are required to use OnStateChange()
                    subscriber.OnStateChange();
                }
            }
        }
    }

    public static int HOSeed()
    {
        return m_instance.m_profileHOSeedVar.Value;
    }

    public static StateString CurrentLocationVar()
    {
        return m_instance.m_profileLocationVar;
    }

    public static StateVariable[] AllVars()
    {
        return m_instance.m_allVars;
    }

    public void SetupStaticEditorReferences()
    {
        if (!m_instance)
            m_instance = this;
    }

    #region IProfileData implementation

    public string FileName
    {
        get { return "vars"; }
    }

    protected void Awake()
    {
        m_varsByName = new Dictionary<string, StateVariable>();
        if (m_allVars == null)
        {
            Debug.LogError("StateManager: allVars[] is null");
        }
        else
        {
            for (int i = 0; i < m_allVars.Length; i++)
            {
                if (m_allVars[i] == null)
                {
                    Debug.LogError("StateManager: var " + i + " in allVars is null");
                }
                else
                {
                    m_varsByName[m_allVars[i].name.ToLower()] = m_allVars[i];
                }
            } 
        }
        m_listeners = new Dictionary<StateVariable, List<IStateListener>>();
        m_instance = this;

        UserProfile.RegisterData(this); // Must be last due to IProfileData's design
    }

    public string[] SaveToStrings()
    {
        return GetStateArray();
    }

    public void LoadFromStrings(string[] strings)
    {
        ResetState(); // Allows partial states to be stored over time
        LoadStateArray(strings);
    }

    #endregion
}
