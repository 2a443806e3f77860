/*
 * A non-generic failed Result, built from a list of messages or a single message.
 */
namespace SelmeMex.Common.Interface;

public class FailureResult : Result
{
    public FailureResult(IEnumerable<string> failures)
        : base(false, failures)
    {
    }

    public FailureResult(string failure)
        : base(false, new[] { failure })
    {
    }
}
