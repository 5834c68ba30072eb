/*
 * Grants the challenge-graph hint when run and grants it the same way when skipped, so skipping
 * never loses the hint; the action finishes at once without waiting.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu( "" )]
public class GiveDagHintAction : Action {

    public override string ActionName
    {
        get
        {
            return "Give DAG Hint";
        }
    }

    protected override IEnumerator _StartAction( ActionProcessor processor )
    {
        HintStatus.GiveChallengeGraphHint(true);
        yield break;
    }

    public override Coroutine Skip(ActionProcessor processor)
    {
        HintStatus.GiveChallengeGraphHint(true);
        return null;
    }
}
