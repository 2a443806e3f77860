/*
 * Adds a typed Value to Result; the parameterless constructor leaves Value at its default.
 */
namespace SelmeMex.Common.Interface;

public class Result<T> : Result
{
    public Result()
    {
    }

    public Result(bool isSuccess, IEnumerable<string> failures)
        : base(isSuccess, failures)
    {
    }

    public T Value { get; set; }
}
