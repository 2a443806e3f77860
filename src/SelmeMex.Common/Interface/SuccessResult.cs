/*
 * A successful non-generic Result, created with an empty failure list.
 */
namespace SelmeMex.Common.Interface;

public class SuccessResult : Result
{
    public SuccessResult()
        : base(true, new List<string>())
    {
    }
}
