/// <summary>
/// Reports a HintMode and answers hint requests with a HintUsageMode.
/// </summary>
public interface IHintUser
{
    HintMode GetHintMode();
    HintUsageMode OnHintRequest();
}
