/*
 * Writes a two-stage level list as XML into a Resources folder under saveDir and points
 * UNITY_RESOURCES_PATH at that folder. It then checks that XMLLevelRead.ReadObject picks a stage,
 * moves the object tagged Start to that stage's start, and creates the stage's enemy and tutorial
 * trigger with their settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LevelXMLActivation;
using UnityEngine;
using Xunit;

public class LevelXmlTests : Scene
{
    [Fact]
    public void ReadObjectBuildsTheStageGivenClampedToTheStagesInTheXml()
    {
        var easy = new LevelInfo { start = new Vector3(1, 0, 0) };
        var hard = new LevelInfo { start = new Vector3(5, 0, 2) };
        hard.enemies.Add(new EnemyActivator { type = 3, diff = 2, isBoss = true, loc = new Vector3(40, 0, 0) });
        hard.tutorials.Add(new TutorialTrig { type = ELLETECTutorial.eTypeTutorialTip.Rocket, pos = new Vector3(10, 0, 0), size = Vector3.one });
        string dir = Path.Combine(saveDir, "Resources", "XMLInfo", "EnemiesXML");
        Directory.CreateDirectory(dir);
        // The file name matches the "Level1" passed to ReadObject, and the list order makes easy
        // stage 0 and hard stage 1.
        File.WriteAllText(Path.Combine(dir, "Level1.xml"), XML.XMLSerialization.Serialize(new List<LevelInfo> { easy, hard }, typeof(List<LevelInfo>)));
        Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(saveDir, "Resources"));
        var start = new GameObject("start") { tag = "Start" };
        try
        {
            // Stage 4 is asked for but only two exist, so the result is clamped to the last index,
            // 1, and the hard stage is built.
            Assert.Equal(1, XMLLevelRead.ReadObject("Level1", 4));
        }
        finally
        {
            // The variable is cleared even when the assert fails, so later tests do not read
            // levels from this folder.
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
        }

        Assert.Equal(new Vector3(5, 0, 2), start.transform.position);
        var enemy = UnityEngine.Object.FindObjectOfType<ELLETECEnemyActivator>();
        Assert.Equal(new Vector3(40, 0, 0), enemy.transform.position);
        Assert.Equal(3, enemy.choosenIndex);
        Assert.Equal(2, enemy.choosenDifficulty);
        Assert.True(enemy.isBoss);
        Assert.Equal(ELLETECTutorial.eTypeTutorialTip.Rocket, UnityEngine.Object.FindObjectOfType<ELLETECTutorial>().type);
    }
}
