public enum HintUsageMode
{
    FREE,               //Requesting the hint is free
    CONSUME,            //Requesting the hint costs a hint
    FALLTHROUGH         //Used by phases. If there are multiple phases that can use hints, charge the hint to the phase that has its step satisfied
                        //so we don't charge a player a hint twice for the same request if they aren't on the phase that lets them progress
}
