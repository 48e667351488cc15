/*
 * Checks fuel regeneration: after one frame, GlobalGame has added one fuel for each whole cooldown
 * since the last decrease, and it never goes past maxCapacity.
 */
using System;
using UnityEngine;
using Xunit;

public class GlobalGameTests : Scene
{
    [Fact]
    public void FuelComesBackOneUnitPerCooldownUpToCapacity()
    {
        ProgressCokies.instance = new ProgressCokies();
        GlobalGame game = new GameObject("_GlobalGame").AddComponent<GlobalGame>();
        game.maxCapacity = 10;
        game.Cooldown = 60;
        ProgressCokies.progressGame.countFuel = 7;
        // 150 s at a 60 s cooldown gives two whole periods, so 7+2=9, and 30 s into the third
        // leaves about 30 s.
        ProgressCokies.progressGame.prevTimeDecrease = DateTime.UtcNow.AddSeconds(-150);

        PlayerLoop.RunFrames(1);
        Assert.Equal(9, ProgressCokies.progressGame.CountFuel);
        Assert.InRange(game.TimeLeft, 25f, 31f);

        ProgressCokies.progressGame.prevTimeDecrease = DateTime.UtcNow.AddHours(-1);
        PlayerLoop.RunFrames(1);
        Assert.Equal(10, ProgressCokies.progressGame.CountFuel);
    }
}
