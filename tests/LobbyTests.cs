using Xunit;

public class LobbyTests : GameTest
{
    [Fact]
    public void LobbyStartsAndFindsNoUpdates()
    {
        var screen = Do("show");
        Assert.Contains("Scene: LobbyScene", screen);
        Assert.Contains("txtUpdateCheck: NO UPDATES AVAILABLE", screen);
    }
}
