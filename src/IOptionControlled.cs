/// <summary>
/// One parameterless OnOptionChange callback, the same shape as IOptionListener.
/// </summary>
public interface IOptionControlled
{
    void OnOptionChange();
}
