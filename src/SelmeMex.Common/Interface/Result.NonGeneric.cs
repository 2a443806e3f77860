namespace SelmeMex.Common.Interface;

public class Result : IResult
{
    /// <summary>
    /// With this constructor IsSuccess starts false, so the Result counts as a failure until it is
    /// set.
    /// </summary>
    public Result()
    {
    }

    /// <summary>
    /// A null failure list is kept as an empty one.
    /// </summary>
    public Result(bool isSuccess, IEnumerable<string> failures)
    {
        IsSuccess = isSuccess;
        Failures = failures?.ToList() ?? new List<string>();
    }

    public bool IsSuccess { get; set; }

    public bool IsFailure => !IsSuccess;

    public IEnumerable<string> Failures { get; private set; } = new List<string>();

    /// <summary>
    /// Each message is HTML-encoded before joining, so it is shown as text rather than read as
    /// markup.
    /// </summary>
    public string HtmlFormattedFailures => string.Join("<br/>", Failures.Select(System.Net.WebUtility.HtmlEncode));

    public Exception? Exception { get; set; }

    public bool HasException => Exception is not null;

    public void SetFailures(IEnumerable<string> failures)
    {
        Failures = failures?.ToList() ?? new List<string>();
    }
}
