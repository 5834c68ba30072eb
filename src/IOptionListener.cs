/// <summary>
/// One parameterless OnOptionChange callback, the same shape as IOptionControlled.
/// </summary>
public interface IOptionListener
{
    void OnOptionChange();
}
