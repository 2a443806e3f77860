/*
 * Contract for an operation outcome: success and failure flags, failure messages with an
 * HTML-formatted form, and an optional exception.
 */
namespace SelmeMex.Common.Interface;

public interface IResult
{
    bool IsSuccess { get; }

    bool IsFailure { get; }

    IEnumerable<string> Failures { get; }

    string HtmlFormattedFailures { get; }

    Exception? Exception { get; set; }

    bool HasException { get; }

    void SetFailures(IEnumerable<string> failures);
}
