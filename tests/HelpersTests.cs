/*
 * Checks that EncodeScore and Decode round-trip a score array, and when TimeToString shows hours.
 */
using Xunit;

public class HelpersTests
{
    [Fact]
    public void ScoreDecodesToWhatWasEncoded()
    {
        int[] values = { 80, 3, 2, 1, 0, 2 };
        Assert.Equal(values, Helpers.Decode(Helpers.EncodeScore(values)));
    }

    [Fact]
    public void TimeShowsHoursOnlyWhenThereAreAny()
    {
        Assert.Equal("02:05", Helpers.TimeToString(125));
        // 93665 s is 26 h 1 min 5 s, so hours above 24 are not wrapped.
        Assert.Equal("26:01:05", Helpers.TimeToString(93665));
    }
}
