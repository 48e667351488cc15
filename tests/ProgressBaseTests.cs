/*
 * Saves gold, premium gold and a date, then starts a new run and checks that all three are loaded
 * back unchanged.
 */
using System;
using UnityEngine;
using Xunit;

public class ProgressBaseTests : Scene
{
    [Fact]
    public void SavedProgressIsFoundByTheNextRunWithGoldAndDates()
    {
        GlobalGame.Init();
        DateTime refill = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        ProgressCokies.shop.SetMoney(500, "test", "test");
        ProgressCokies.shop.AddPremMoney(7, "test", "test");
        ProgressCokies.progressGame.prevTimeDecrease = refill;
        ProgressCokies.Save();

        // Resetting the player loop and initialising again stands in for the next launch, which
        // must read the values back from the save.
        PlayerLoop.Reset();
        GlobalGame.Init();
        Assert.Equal(500, ProgressCokies.shop.Money);
        Assert.Equal(7, ProgressCokies.shop.premMoney);
        Assert.Equal(refill, ProgressCokies.progressGame.prevTimeDecrease);
    }
}
