using System;
using System.Collections.Generic;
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

    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // A field of o, declared by its class or one it derives from.
    static FieldInfo Field(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, Declared) != null)
                return t.GetField(name, Declared);
        throw new MissingFieldException(o.GetType().Name, name);
    }

    protected static void Set(object o, string field, object value) { Field(o, field).SetValue(o, value); }

    protected static T Get<T>(object o, string field) { return (T)Field(o, field).GetValue(o); }

    // A new object under parent (none: at the scene's root), then the components given.
    protected static GameObject Child(Transform parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    protected static T Child<T>(Transform parent, string name = null) where T : Component
    {
        return Child(parent, name ?? typeof(T).Name, typeof(T)).GetComponent<T>();
    }

    // A scene object as Unity loads it: T on an inactive object (named after T unless a name is given) under parent,
    // its serialized references filled (see Fill), then active if asked; else the test, or its parent, activates it.
    protected static T Make<T>(Transform parent = null, string name = null, int depth = 1, int items = 0, bool active = false) where T : Component
    {
        GameObject go = Child(parent, name ?? typeof(T).Name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        Fill(c, go.transform, depth, items);
        go.SetActive(active);
        return c;
    }

    // What Unity's loader gives the serialized fields (public or [SerializeField]; not [NonSerialized] or [HideInInspector])
    // that the scene links and the test left empty: "" for a string; for a GameObject or a component an object of its own,
    // named after the field, under parent in a frame of its own (the code hides and sizes widgets through transform.parent);
    // `items` of them for an array; an empty list (what a list holds, the test adds). The engine's and the plug-ins' components are active; the game's own are
    // made while depth lasts, inactive as windows are (unless not hide), or linked to the one that the object or one above
    // it holds, as a window links its owner; a type in shared is made once and linked wherever the scene links it. The
    // game's and the plug-ins' components are filled in turn with one less depth, the game's [Serializable] classes and
    // structs three deep. Pool generators (GenerationEventInPool) are linked only where a level drops something: none.
    protected static void Fill(object o, Transform parent, int depth = 1, int items = 0, bool hide = true, Dictionary<Type, Component> shared = null)
    {
        Fill(o, parent, depth, items, hide, shared, 0);
    }

    static void Fill(object o, Transform parent, int depth, int items, bool hide, Dictionary<Type, Component> shared, int nest)
    {
        for (Type t = o.GetType(); t != typeof(object) && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Declared))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.IsNotSerialized || f.IsInitOnly || f.IsDefined(typeof(HideInInspector), false))
                    continue;
                Type ft = f.FieldType;
                object v = f.GetValue(o);
                if (v is UnityEngine.Object && (UnityEngine.Object)v)
                    continue;
                if (ft == typeof(string))
                {
                    if (v == null)
                        f.SetValue(o, "");
                }
                else if (ft.IsArray && v == null)
                {
                    var made = new List<object>();
                    for (int i = 0; i < items; i++)
                        made.Add(Part(ft.GetElementType(), f.Name + i, parent, depth, items, hide, shared));
                    made.RemoveAll(x => x == null);
                    Array a = Array.CreateInstance(ft.GetElementType(), made.Count);
                    for (int i = 0; i < made.Count; i++)
                        a.SetValue(made[i], i);
                    f.SetValue(o, a);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    if (v == null)
                        f.SetValue(o, Activator.CreateInstance(ft));
                }
                else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                {
                    object n = Part(ft, f.Name, parent, depth, items, hide, shared);
                    if (n != null)
                        f.SetValue(o, n);
                }
                else if (nest < 3 && ft.Assembly == typeof(GlobalGame).Assembly && ft.IsSerializable && !ft.IsEnum && !ft.IsAbstract
                    && (ft.IsValueType || ft.GetConstructor(Type.EmptyTypes) != null))
                {
                    v = v ?? Activator.CreateInstance(ft);
                    Fill(v, parent, depth, items, hide, shared, nest + 1);
                    f.SetValue(o, v);
                }
            }
    }

    static object Part(Type t, string name, Transform parent, int depth, int items, bool hide, Dictionary<Type, Component> shared)
    {
        bool own = t.Assembly == typeof(GlobalGame).Assembly;
        Component c;
        if (shared != null && shared.TryGetValue(t, out c) && c)
            return c;
        for (Transform p = parent; own && p != null; p = p.parent)
            if (p.GetComponent(t))
                return p.GetComponent(t);
        if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || own && depth <= 0) || t == typeof(GenerationEventInPool))
            return null;
        GameObject go = Child(Child(parent, name + "Frame", typeof(RectTransform)).transform, name, typeof(RectTransform));
        if (t == typeof(GameObject))
            return go;
        go.SetActive(!own || !hide);
        c = go.AddComponent(t);
        if (shared != null && shared.ContainsKey(t))
            shared[t] = c;
        if (t.Assembly != typeof(GameObject).Assembly)
            Fill(c, go.transform, depth - 1, items, hide, shared);
        return c;
    }
}
