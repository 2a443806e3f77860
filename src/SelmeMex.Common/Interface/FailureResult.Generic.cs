/*
 * A failed Result<T>, built from a list of messages, a single message, or a value.
 */
namespace SelmeMex.Common.Interface;

public class FailureResult<T> : Result<T>
{
    public FailureResult(IEnumerable<string> failures)
        : base(false, failures)
    {
        Value = default!;
    }

    public FailureResult(string failure)
        : base(false, new[] { failure })
    {
        Value = default!;
    }

    /// <summary>
    /// Passes null for the failure list, so only Value carries the failure detail.
    /// </summary>
    public FailureResult(T failure)
        : base(false, null!)
    {
        Value = failure;
    }
}
