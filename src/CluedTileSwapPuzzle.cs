/*
 * Extends the tile swap puzzle so that help and hints depend on whether a clue has been found.
 * Before the clue, a separate help popup is shown and hint requests fall through. After it, the
 * inherited help popup is shown, and once enough time has passed a hint skips the puzzle.
 */
using UnityEngine;

[AddComponentMenu("Activity/Tile Swap/Puzzle requires clue")]
public class CluedTileSwapPuzzle : TileSwapPuzzle
{
    public PopupMessage NoClueHelpPopup;
    public StateBool ClueFoundVar;

    public override void OnHelpRequest()
    {
        if (ClueFoundVar.Value)
        {
            PopupMessageDisplay.ShowMessage(m_helpPopup);
        }
        else
        {
            PopupMessageDisplay.ShowMessage(NoClueHelpPopup);
        }
    }

    protected override void CheckComplete()
    {
        base.CheckComplete();
    }

    public override HintMode GetHintMode()
    {
        // Without the clue, a plain hint is offered no matter how much time has passed.
        if (!ClueFoundVar.Value)
        {
            return HintMode.HINT;
        }
        else if (m_timePassed >= m_skipTime)
        {
            return HintMode.SKIP;
        }
        else
        {
            return HintMode.CANTSKIP;
        }
    }

    public override HintUsageMode OnHintRequest()
    {
        if (!ClueFoundVar.Value)
        {
            return HintUsageMode.FALLTHROUGH;
        }
        else if (m_timePassed >= m_skipTime)
        {
            // With the clue found and m_skipTime reached, the request skips the puzzle and reports
            // the hint as consumed.
            Skip();
            return HintUsageMode.CONSUME;
        }
        else
        {
            return HintUsageMode.FREE;
        }
    }
}
