/*
 * Checks that SingleInstanceGuard reports a new instance only while no other guard holds the same
 * name, and that disposing the holder frees the name.
 */
using SelmeMex.Helper;

namespace SelmeMex.Tests;

public sealed class SingleInstanceGuardTests
{
    [Fact]
    public void SecondGuard_IsRefusedWhileTheFirstIsHeld_AndAllowedAfterDispose()
    {
        var name = "SelmeMexTest-" + Guid.NewGuid().ToString("N");
        using (var first = new SingleInstanceGuard(name))
        {
            Assert.True(first.IsNewInstance);
            using var second = new SingleInstanceGuard(name);
            Assert.False(second.IsNewInstance);
        }

        using var third = new SingleInstanceGuard(name);
        Assert.True(third.IsNewInstance);
    }
}
