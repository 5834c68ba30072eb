/*
 * Registers with the cursor manager a callback that reports this option's Enabled state, and
 * removes it again on destroy.
 */
using UnityEngine;

public class CustomCursorSuppressor : OptionControlled
{
    public bool IsCustomCursorSuppressed()
    {
        return Enabled;
    }

    private void Awake()
    {
        CursorManager.Suppressors.Add(IsCustomCursorSuppressed);
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        CursorManager.Suppressors.Remove(IsCustomCursorSuppressed);
    }
}
