/*
 * A successful Result<T> holding the given value and an empty failure list.
 */
namespace SelmeMex.Common.Interface;

public class SuccessResult<T> : Result<T>
{
    public SuccessResult(T value)
        : base(true, new List<string>())
    {
        Value = value;
    }
}
