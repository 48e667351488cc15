using Xunit;

public class ConfigTests : Scene
{
    [Fact]
    public void WatchVideoConfigIsReadFromResources()
    {
        Assert.Equal(100, SCRWatchVideo.Instance.coins.countAdd);
        Assert.Equal(4f, SCRWatchVideo.Instance.fuel.cooldownInHours);
    }
}
