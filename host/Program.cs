// The start: does Unity's part and no more. It builds the scene as the editor would have saved it,
// runs the engine's frames, turns each typed line into the click of a button and prints the screen.
// Usage: dotnet run --project host [WIDTH HEIGHT]; then one line a click: a public method of Manager
// or EventManager with an optional int (sceneChange 1), or "type TEXT" to type into the InputField.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

if (args.Length == 2)
{
    Screen.width = int.Parse(args[0]);
    Screen.height = int.Parse(args[1]);
}
Manager manager = Scene.Build();
MonoBehaviour[] buttons = { manager, GameObject.Find("EventManager").GetComponent<EventManager>() };
InputField inputField = GameObject.Find("InputField").GetComponent<InputField>();
Engine.Run(3f);
Scene.Print(manager);
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2);
    int number = 0;
    MonoBehaviour target = buttons.FirstOrDefault(button => Button(button, words[0]) != null);
    MethodInfo method = target == null ? null : Button(target, words[0]);
    if (words[0] == "type")
    {
        inputField.text = words.Length > 1 ? words[1] : "";
    }
    else if (method != null && method.GetParameters().Length == words.Length - 1 && (words.Length == 1 || int.TryParse(words[1], out number)))
    {
        method.Invoke(target, words.Length == 1 ? null : new object[] { number });
    }
    else
    {
        Console.WriteLine("No such button: " + line);
        continue;
    }
    Engine.Run(3f);
    Scene.Print(manager);
}

static MethodInfo Button(MonoBehaviour script, string name)
{
    return script.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
}

public static class Scene
{
    // The scene's objects with the inspector's values; nothing runs until the engine's first frame.
    public static Manager Build()
    {
        Engine.Reset();
        GameObject heartEf = Prefab("heartEf"), flashEf = Prefab("flashEf"), pointEf = Prefab("pointEf");
        pointEf.AddComponent<PointEf>().heartEf = heartEf;

        GameObject sound = new GameObject("SoundManager");
        sound.AddComponent<AudioSource>();
        SoundManager soundManager = sound.AddComponent<SoundManager>();
        soundManager.bgm = Clips("bgm", 2);
        soundManager.se = Clips("se", 4);

        GameObject events = new GameObject("EventManager");
        events.AddComponent<SpriteRenderer>();
        EventManager eventManager = events.AddComponent<EventManager>();
        eventManager.entityEventList = Resources.Load<Entity_EventList>("EventList");
        eventManager.messageText = new GameObject("MessageText").AddComponent<Text>();
        eventManager.reviweButtonBonus = new GameObject("ReviewBonusButton");
        eventManager.reviweButton = new GameObject("ReviewButton");

        foreach (string name in "Message Title Menu Result Header AreaButton1 AreaButton2 AreaButton3 AreaButton4 AreaButton5".Split(' '))
        {
            new GameObject(name);
        }
        new GameObject("HeartGauge").AddComponent<Image>();
        new GameObject("LevelNumText").AddComponent<Text>();
        new GameObject("PointNumText").AddComponent<Text>();
        new GameObject("SampleName").AddComponent<Text>();
        new GameObject("InputField").AddComponent<InputField>();
        new GameObject("NendAdBanner1").AddComponent<NendAdBanner>();
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();

        Manager manager = new GameObject("Manager").AddComponent<Manager>();
        manager.areaLv = new[] { 1, 3, 5, 8, 12 };
        manager.playerLevelMax = 30;
        manager.lovePointMax = 27038;
        manager.effectRatio = 5;
        manager.AdNum = 3;
        manager.debugID = 0;
        manager.playerName = "";
        manager.pointEf = pointEf;
        manager.heartEf = heartEf;
        manager.flashEf = flashEf;
        return manager;
    }

    // A prefab is an object outside the scene, with a sprite.
    private static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        Engine.scene.Remove(prefab);
        prefab.AddComponent<SpriteRenderer>();
        return prefab;
    }

    // Blank placeholder clips, numbered as the calls use them.
    private static AudioClip[] Clips(string kind, int count)
    {
        return Enumerable.Range(0, count).Select(i => new AudioClip { name = kind + i }).ToArray();
    }

    public static void Print(Manager manager)
    {
        // The buttons stand on their panels, so they are seen only while the panel is.
        string panels = Shown("Title Menu Message Result Header");
        Console.WriteLine("=== scene " + manager.scene + ": " + panels
            + (panels.Contains("Menu") ? " | area buttons: " + Shown("AreaButton1 AreaButton2 AreaButton3 AreaButton4 AreaButton5") : "")
            + (panels.Contains("Result") ? " | review buttons: " + Shown("ReviewBonusButton ReviewButton") : ""));
        Console.WriteLine("=== header: Lv " + TextOf("LevelNumText") + ", points " + TextOf("PointNumText")
            + ", gauge " + GameObject.Find("HeartGauge").GetComponent<Image>().fillAmount.ToString("0.00"));
        Console.WriteLine("=== message: " + TextOf("MessageText") + " | name: " + TextOf("SampleName"));
    }

    private static string Shown(string names)
    {
        return string.Join(" ", names.Split(' ').Where(name => GameObject.Find(name) != null));
    }

    private static string TextOf(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }
}
