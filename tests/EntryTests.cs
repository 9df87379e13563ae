// Jobs of the Entry scene: start-up and account.
using UnityEngine;
using Xunit;

public class EntryTests
{
    [Fact]
    public void StartUpShowsVersionAndLoginPanel()
    {
        Host.Boot("Entry");
        var screen = Host.Screen();
        Assert.Contains("\"Version 1.0.0 Build 1\"", screen);
        Assert.Contains("/Canvas/Entry/userLoginPanel", screen);
        Assert.DoesNotContain("panelStartGamePanel", screen);
    }
}
