/*
 * Parses a tab-separated text asset into a graph of challenge nodes, then answers which challenge
 * to offer, either overall or for a given location. Initialize must run first. It resets all
 * static maps and reads the asset line by line, opening a node on "begin" and attaching
 * requirement, completer, hint, location and task lines to it until "end". Nodes are indexed by
 * name so later "r" lines can find them, and by location for the query methods. The first node
 * begun becomes the root. Bad lines are logged and skipped without stopping the load, and
 * completers are looked up through StateManager, so its variables must already be registered.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class ChallengeGraph
{
    #region Members splitting challenge graph from UI, similar to ideal state setup

    /// <summary>
    /// Holds the first node registered by Initialize and stays null until a "begin" line succeeds.
    /// GetChallenge dereferences it, so the file must declare at least one node.
    /// </summary>
    private static ChallengeNode m_rootNode;

    // Constraint: Every node belongs to at most 1 location; nodes can have 0 locations (IE for use mid-transition by Story Manager).
    private static Dictionary<string, string> m_tasks; // Event token to human-readable task instructions.
    /// <summary>
    /// Lets "r" lines resolve prerequisites by name, which means a prerequisite must be begun
    /// earlier in the file than the node requiring it.
    /// </summary>
    private static Dictionary<string, ChallengeNode> m_nodesByName;
    /// <summary>
    /// Each list keeps file order, and GetChallengeForLocation scans it front to back, so for one
    /// location an earlier-declared node is offered before a later one.
    /// </summary>
    private static Dictionary<string, List<ChallengeNode>> m_nodesByLocation;

    #endregion

    public static ChallengeNode Root
    {
        get
        {
            return m_rootNode;
        }
    }

    /// <summary>
    /// Rebuilds every static map from scratch, so calling it again discards the previous graph
    /// entirely.
    /// </summary>
    public static void Initialize(TextAsset dagText)
    {
        m_rootNode = null;
        m_nodesByName = new Dictionary<string, ChallengeNode>();
        m_nodesByLocation = new Dictionary<string, List<ChallengeNode>>();
        m_tasks = new Dictionary<string, string>();

        StringReader eventParser = new StringReader(dagText.text);
        ChallengeNode inUseNode = null;
        // A zero-based count of lines processed. Error messages add one to it to report the file's
        // line number.
        int arrayIndex = 0;
        // Peek returns -1 once the whole text has been read.
        while (eventParser.Peek() != -1)
        {
            string rawWholeLine = eventParser.ReadLine();
            string[] rawParts = rawWholeLine.Split('\t');
            if (rawParts.Length == 0)
            {
                continue;
            }
            switch (rawParts[0])
            {
                // Format is task, token, text. The first declaration of a token wins and a repeat
                // is only logged. A task must be declared before any "t" line that uses its token,
                // or that line stores the raw token instead.
                case "task":
                    if (rawParts.Length > 2)
                    {
                        if (!m_tasks.ContainsKey(rawParts[1]))
                        {
                            m_tasks[rawParts[1]] = rawParts[2];
                        }
                        else
                        {
                            MalformedFileError(rawWholeLine, arrayIndex, "Task already declared");
                        }
                    }
                    else
                    {
                        NotEnoughFieldsError(arrayIndex);
                    }
                    break;
                // Blocks cannot nest. A second "begin" before "end" is logged and ignored, so the
                // following lines keep attaching to the block already open.
                case "begin":
                    if (inUseNode == null)
                    {
                        if (rawParts.Length > 1)
                        {
                            inUseNode = new ChallengeNode(rawParts[1]);
                            // A repeated name is logged and the new node is neither indexed nor
                            // made root, though it stays open and the block's later lines still
                            // attach to it.
                            if (m_nodesByName.ContainsKey(inUseNode.Name))
                            {
                                MalformedFileError(rawParts[1], arrayIndex, "Challenge with this name already defined");
                            }
                            else
                            {
                                m_nodesByName[inUseNode.Name] = inUseNode;
                                // Only the first node successfully registered becomes root; every
                                // later "begin" leaves it unchanged.
                                if (m_rootNode == null)
                                {
                                    m_rootNode = inUseNode;
                                }
                            }
                        }
                        else
                        {
                            NotEnoughFieldsError(arrayIndex);
                        }
                    }
                    else
                    {
                        MalformedFileError(rawParts[0], arrayIndex, "Previous block not ended");
                    }
                    break;
                // A missing location only warns, because nodes are allowed to have no location.
                case "end":
                    if (inUseNode != null)
                    {
                        if (inUseNode.Location == null)
                        {
                            Debug.LogWarning("No location specified for challenge " + inUseNode.Name);
                        }
                        inUseNode = null;
                    }
                    else
                    {
                        MalformedFileError(rawParts[0], arrayIndex, "Block not yet begun");
                    }
                    break;
                case "r":
                    if (inUseNode != null)
                    {
                        if (rawParts.Length > 1)
                        {
                            // Only the open block can be current, so excluding self means every
                            // prerequisite resolved here was begun earlier in the file.
                            if (rawParts[1] == inUseNode.Name)
                            {
                                MalformedFileError(rawWholeLine, arrayIndex, "Challenge cannot require itself");
                            }
                            else if (m_nodesByName.ContainsKey(rawParts[1]))
                            {
                                inUseNode.AddPrerequisite(m_nodesByName[rawParts[1]]);
                            }
                            else
                            {
                                MalformedFileError(rawWholeLine, arrayIndex, "That challenge node not yet declared");
                            }
                        }
                        else
                        {
                            NotEnoughFieldsError(arrayIndex);
                        }
                    }
                    else
                    {
                        MalformedFileError(rawParts[0], arrayIndex, "Not between 'begin' and 'end' tags");
                    }
                    break;
                // The field count picks the completer type. "c, doorOpen" (two fields) looks up a
                // StateBool, while "c, coins, 5" (three fields) looks up a StateInt with target 5.
                // Any other count is an error.
                case "c":
                    if (inUseNode != null)
                    {
                        if (rawParts.Length == 2)
                        {
                            // The as cast yields null both when the name is unknown and when the
                            // variable has another type, so both cases log the same message.
                            StateBool completer = StateManager.FindVariable(rawParts[1]) as StateBool;
                            if (completer == null)
                            {
                                Debug.LogError("Could not fetch StateBool " + rawParts[1] + " for challenge " + inUseNode.Name + " on line " + (arrayIndex + 1));
                            }
                            else
                            {
                                inUseNode.AddCompleter(completer);
                            }
                        }
                        else if (rawParts.Length == 3)
                        {
                            int meet;
                            if (!int.TryParse(rawParts[2], out meet))
                            {
                                MalformedFileError(rawWholeLine, arrayIndex, "Could not parse 3rd field as an integer value");
                            }
                            else
                            {
                                StateInt completer = StateManager.FindVariable(rawParts[1]) as StateInt;
                                if (completer == null)
                                {
                                    Debug.LogError("Could not fetch StateInt " + rawParts[1] + " for challenge " + inUseNode.Name + " on line " + (arrayIndex + 1));
                                }
                                else
                                {
                                    inUseNode.AddCompleter(completer, meet);
                                }
                            }
                        }
                        else
                        {
                            NotEnoughFieldsError(arrayIndex);
                        }
                    }
                    else
                    {
                        MalformedFileError(rawParts[0], arrayIndex, "Not between 'begin' and 'end' tags");
                    }
                    break;
                case "h":
                    if (inUseNode != null)
                    {
                        if (rawParts.Length > 1)
                        {
                            // A later "h" line in the same block overwrites the earlier hint key.
                            inUseNode.HintKey = rawParts[1];
                        }
                        else
                        {
                            NotEnoughFieldsError(arrayIndex);
                        }
                    }
                    else
                    {
                        MalformedFileError(rawParts[0], arrayIndex, "Not between 'begin' and 'end' tags");
                    }
                    break;
                case "l":
                    if (inUseNode != null)
                    {
                        if (rawParts.Length > 1)
                        {
                            inUseNode.Location = rawParts[1];
                            // Creates the location's list on first use, then appends this node to
                            // it.
                            if (!m_nodesByLocation.ContainsKey(rawParts[1]))
                            {
                                m_nodesByLocation[rawParts[1]] = new List<ChallengeNode>();
                            }
                            m_nodesByLocation[rawParts[1]].Add(inUseNode);
                        }
                        else
                        {
                            NotEnoughFieldsError(arrayIndex);
                        }
                    }
                    else
                    {
                        MalformedFileError(rawParts[0], arrayIndex, "Not between 'begin' and 'end' tags");
                    }
                    break;
                // Lines starting with "i" are accepted and ignored without any error.
                case "i":
                    break;
                case "t":
                    if (inUseNode != null)
                    {
                        if (rawParts.Length > 1)
                        {
                            // TaskKey ends up holding either the declared task text or, for an
                            // unknown token, the token itself.
                            if (m_tasks.ContainsKey(rawParts[1]))
                            {
                                inUseNode.TaskKey = m_tasks[rawParts[1]];
                            }
                            else
                            {
                                inUseNode.TaskKey = rawParts[1];
                            }
                        }
                        else
                        {
                            NotEnoughFieldsError(arrayIndex);
                        }
                    }
                    else
                    {
                        MalformedFileError(rawParts[0], arrayIndex, "Not between 'begin' and 'end' tags");
                    }
                    break;
                // A blank line splits into one empty field and is skipped silently.
                case "":
                    break;
                // An unknown leading symbol is logged and parsing continues with the next line.
                default:
                    MalformedFileError(rawParts[0], arrayIndex, "Did not know how to handle symbol");
                    break;
            }
            // Counts every line that reaches the switch, including blank and ignored ones, so
            // reported line numbers match the file.
            arrayIndex++;
        }
    }

    /// <summary>
    /// Delegates entirely to the root node, so Initialize must have produced one.
    /// </summary>
    public static ChallengeNode GetChallenge()
    {
        ChallengeNode node = m_rootNode.GetForwardsChallenge();

        return node;
    }

    /// <summary>
    /// Prefers an available challenge at the location. If the location is unknown or has none, it
    /// falls back to the root's forward challenge.
    /// </summary>
    public static ChallengeNode GetChallenge(string location)
    {
        ChallengeNode node = GetChallengeForLocation(location);
        if (node == null)
        {
            node = m_rootNode.GetForwardsChallenge();
        }
        return node;
    }

    /// <summary>
    /// Defaults to offering only nodes whose prerequisites are complete.
    /// </summary>
    public static ChallengeNode GetChallengeForLocation(string location)
    {
        return GetChallengeForLocation(location, true);
    }

    /// <summary>
    /// Returns the first incomplete node in file order, or null if there is none or the location is
    /// unknown. With a list of A complete, B incomplete with unmet prerequisites, and C incomplete
    /// with met ones, passing true returns C and passing false returns B.
    /// </summary>
    public static ChallengeNode GetChallengeForLocation(string location, bool requireCompletable)
    {
        if (!m_nodesByLocation.ContainsKey(location))
        {
            return null;
        }
        foreach (ChallengeNode c in m_nodesByLocation[location])
        {
            if (!c.Complete)
            {
                if (!requireCompletable || c.PrerequisitesComplete())
                {
                    return c;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a copy, so callers may change the list without touching the index. An unknown
    /// location gives an empty list rather than null.
    /// </summary>
    public static List<ChallengeNode> GetAllChallengesForLocation(string location)
    {
        if (!m_nodesByLocation.ContainsKey(location))
        {
            return new List<ChallengeNode>();
        }
        return new List<ChallengeNode>(m_nodesByLocation[location]);
    }

    #region Error handling

    private static void NotEnoughFieldsError(int arrayIndex)
    {
        Debug.LogError("Challenge Graph: Not enough fields on line " + (arrayIndex + 1) + ". Remember: Tab separation required!");
    }

    /// <summary>
    /// The type argument is either the leading symbol or the whole raw line, depending on the
    /// caller.
    /// </summary>
    private static void MalformedFileError(string type, int arrayIndex, string explanation)
    {
        Debug.LogError("Challenge Graph: Cannot '" + type + "' on line " + (arrayIndex + 1) + ": " + explanation);
    }

    #endregion
}
