using System;
using Lorvizo.Progress;
using UnityEngine;
using Xunit;

public class ProgressBaseTests : Scene
{
    [Serializable]
    public class SavedGame : ProgressBase<SavedGame>
    {
        public int money;
    }

    [Fact]
    public void SavedProgressIsFoundByTheNextRun()
    {
        SavedGame.Load();
        Assert.Equal(0, SavedGame.instance.money);
        SavedGame.instance.money = 500;
        SavedGame.Save();

        PlayerLoop.Reset();
        SavedGame.Load();
        Assert.Equal(500, SavedGame.instance.money);
    }
}
