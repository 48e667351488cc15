using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J2 intro tutorial, J3 garage onboarding, J4 context tutorials, J44 dialogues.
public class OnboardingTests : Scene
{
    // The scene object with every empty serialized object field given a child object, as the scene asset would.
    static T Build<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        Fill(c, 2);
        return c;
    }

    static void Fill(Component c, int depth)
    {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(HideInInspector), false)) continue;
                Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                if (e != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(e) || e.IsAbstract)) continue;
                if (!f.FieldType.IsArray && !(f.GetValue(c) as UnityEngine.Object))
                    f.SetValue(c, Make(e, c, f.Name, depth));
                else if (f.FieldType.IsArray && f.GetValue(c) == null)
                {
                    Array a = Array.CreateInstance(e, 1);
                    a.SetValue(Make(e, c, f.Name, depth), 0);
                    f.SetValue(c, a);
                }
            }
    }

    static object Make(Type t, Component owner, string name, int depth)
    {
        var go = new GameObject(name);
        go.transform.SetParent(owner.transform);
        if (t == typeof(GameObject)) return go;
        Component c = go.GetComponent(t) ?? go.AddComponent(t);
        if (depth > 0 && c is MonoBehaviour && t.Assembly != typeof(GameObject).Assembly) Fill(c, depth - 1);
        return c;
    }

    static Collider Body(string name, string tag)
    {
        var car = new GameObject(name) { tag = tag };
        var body = new GameObject("body", typeof(BoxCollider));
        body.transform.SetParent(car.transform);
        return body.GetComponent<Collider>();
    }

    [Fact]
    public void LevelTriggerShowsItsDialogueOnceToThePlayerAndHidesIt()
    {
        GlobalGame.Init();
        LogicHUDController hud = Build<LogicHUDController>("HUD");
        hud.gameObject.SetActive(true);
        new GameObject("Level").AddComponent<MANTutorialManager>();
        var trigger = new GameObject("Talk", typeof(BoxCollider)).AddComponent<ELLETECDialogue>();
        trigger.dialogueName = "TutMechanicEnd";
        PlayerLoop.RunFrames(2);

        trigger.SendMessage("OnTriggerEnter", Body("rock", "Untagged"));
        Assert.True(trigger.gameObject.activeSelf);
        trigger.SendMessage("OnTriggerEnter", Body("car", "Player"));
        Assert.False(trigger.gameObject.activeSelf);
        GUIDialogueController dialogue = hud.HUD.dialogue;
        Assert.True(dialogue.gameObject.activeSelf);
        Assert.Equal("She runs again. Go and find them!", dialogue.GetComponentInChildren<Text>().text);

        PlayerLoop.RunFrames(50);
        Assert.True(dialogue.GetComponentInChildren<Animator>().GetBool("CloseDialogue"));
    }
}
