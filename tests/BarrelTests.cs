/*
 * Checks that one Barrel.Use call drains UsageValue times one frame's deltaTime, reporting through
 * OnValueChange, and that idle frames refill it to MaxValue within RestoreTime.
 */
using Lorvizo.Car2D;
using UnityEngine;
using Xunit;

public class BarrelTests : Scene
{
    [Fact]
    public void UseDrainsAndRestoreRefillsWhenIdle()
    {
        var barrel = new GameObject("car").AddComponent<Barrel>();
        float reported = -1;
        barrel.OnValueChange = v => reported = v;
        barrel.MaxValue = 10;
        barrel.UsageValue = 100;
        barrel.Restore = true;
        barrel.RestoreTime = 1;
        Assert.Equal(10, barrel.Value);

        barrel.Use(true);
        Assert.Equal(10 - 100 * Time.deltaTime, barrel.Value, 3);
        Assert.Equal(barrel.Value, reported);

        // One second's worth of frames plus one covers the whole refill, for example 51 frames
        // when deltaTime is 0.02.
        PlayerLoop.RunFrames(Mathf.CeilToInt(1 / Time.deltaTime) + 1);
        Assert.Equal(10, barrel.Value);
    }
}
