using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine stand-in afresh, with its own save folder.
public abstract class Scene : IDisposable
{
    protected readonly string saveDir;

    protected Scene()
    {
        saveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveDir);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", saveDir);
        PlayerLoop.Reset();
        // As in a new process, the game's and the plug-ins' static events start with no handler, the garage and menu statics unset.
        foreach (Type type in typeof(GlobalGame).Assembly.GetTypes().Concat(typeof(Amplitude).Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters))
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly)
                    field.SetValue(null, null);
        GUIGarageModel.ShowTutorial = GUIDataTutorial.eTypeTurorial.none;
        GUIGarageModel.LoadToCar = 0;
        LogicCrossMenu.Enters = new System.Collections.Generic.Stack<GUIUpperPanel.eTypePanel>();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(saveDir, true); } catch (IOException) { }
    }
}
