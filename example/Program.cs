// The start: does the engine's part in place of Unity and no more. It builds the lobby's objects in
// code, fills every serialized reference (blank placeholders for art), places the boot that logs in
// against the server URL given as the argument, then runs frames in real time and reads commands.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The loop advances the game one 1/30 s step per iteration and then sleeps (int)33.33 = 33 ms,
    /// so frames run at roughly real time.
    /// </summary>
    const float FrameTime = 1f / 30f;
    /// <summary>
    /// The scripts' assembly: command type names are looked up in it, and Fill only touches fields
    /// declared in it.
    /// </summary>
    static readonly Assembly Scripts = typeof(Popup).Assembly;
    /// <summary>
    /// The root of the current scene; LoadScene destroys it before building the next one, and
    /// BuildLobby makes the lobby the root.
    /// </summary>
    static GameObject sceneRoot;

    static void Main(string[] args)
    {
        // Without an argument NetManager keeps its default URL.
        NetManager.ServerUrl = args.Length > 0 ? args[0] : NetManager.ServerUrl;
        BuildStart();

        // Input is read on a background thread so frames keep running while no line arrives; at
        // the end of input "quit" is queued so the loop ends.
        var lines = new BlockingCollection<string>();
        new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lines.Add(line); lines.Add("quit"); }) { IsBackground = true }.Start();
        Console.WriteLine("commands: press <Component> <Method> [args] | key <KeyCode> | wait <seconds> | set <Class>.<field> <value> | net on|off | scene game <gid> | scene lobby | show | quit");

        // Commands are taken only once this time has passed; frames keep running during a wait.
        var waitUntil = DateTime.Now;
        while (true)
        {
            string command;
            // At most one command is taken per frame.
            if (DateTime.Now >= waitUntil && lines.TryTake(out command))
            {
                Console.WriteLine("> " + command);
                if (command.Trim() == "quit") return;
                // Reflection wraps exceptions thrown by invoked methods, so the inner message is
                // printed when there is one; missing command words throw here too and only print
                // an error.
                try { waitUntil = DateTime.Now.AddSeconds(Run(command.Split(' ', StringSplitOptions.RemoveEmptyEntries))); }
                catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
            }
            // The frame runs on every iteration, whether or not a command ran.
            GameLoop.Frame(FrameTime);
            Thread.Sleep((int)(FrameTime * 1000));
        }
    }

    /// <summary>
    /// Returns how many seconds to hold back the next command, 0 for every command but wait; for
    /// example "wait 1.5" returns 1.5 under the invariant culture.
    /// </summary>
    static double Run(string[] words)
    {
        switch (words.Length == 0 ? "" : words[0])
        {
            case "press": Press(words[1], words[2], words.Skip(3).ToArray()); break;
            case "key": GameLoop.PressKey(Enum.Parse<KeyCode>(words[1])); break;
            case "wait": return double.Parse(words[1], CultureInfo.InvariantCulture);
            case "set": Set(words[1], words[2]); break;
            // "off" makes IRVManager report DISCONNECTED; any other word makes the network
            // reachable again.
            case "net": Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
            // Without a gid the game scene loads level 1.
            case "scene": LoadScene(words[1], words.Length > 2 ? int.Parse(words[2]) : 1); break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command"); break;
        }
        return 0;
    }

    /// <summary>
    /// The managers, the lobby (inactive until the login answers) and the boot that logs in.
    /// </summary>
    public static GameObject BuildStart()
    {
        // Managers come first so that popups exist before the boot can open one on a failed login.
        BuildManagers();
        var lobby = BuildLobby(false);
        // The boot holds the inactive lobby and activates it once the login reply is accepted.
        new GameObject("Boot").AddComponent<GameBoot>().ObjLobby = lobby;
        return lobby;
    }

    public static Component Newest(Type type)
    {
        // Walking the objects in reverse picks the most recently created active object carrying
        // the component; the predicate uses Unity's object truth test to skip objects without it,
        // and the result is null when none matches.
        return GameLoop.GameObjects.Reverse().Where(go => go.activeInHierarchy).Select(go => go.GetComponent(type)).FirstOrDefault(c => c);
    }

    /// <summary>
    /// A button press on the newest active component of that type; for a class that is no
    /// component, its static method, or "new" for its constructor.
    /// </summary>
    static void Press(string typeName, string methodName, string[] args)
    {
        // Unknown type names throw instead of returning null.
        var type = Scripts.GetType(typeName, true);
        var target = typeof(Component).IsAssignableFrom(type) ? Newest(type) : null;
        // Static members of a component class still need an active instance here.
        if (typeof(Component).IsAssignableFrom(type) && !target) throw new Exception("no active " + typeName);
        // The first member by that name whose parameters cover the given words and whose remaining
        // parameters are all optional; for example, with one word, (int a, bool b = false)
        // matches. When nothing matches, First throws.
        var method = (methodName == "new" ? type.GetConstructors() : type.GetMethods().Where(m => m.Name == methodName).Cast<MethodBase>())
            .First(m => m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
        // Parameters without a word take their declared defaults.
        var values = method.GetParameters().Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        var result = method is ConstructorInfo constructor ? constructor.Invoke(values) : method.Invoke(target, values);
        // Unity objects print by name, strings as they are, and other results as JSON.
        if (result != null) Console.WriteLine("-> " + ((result as UnityEngine.Object)?.name ?? (result is string ? result : JsonUtility.ToJson(result))));
    }

    /// <summary>
    /// The class name is everything before the last dot, so "Class.field" splits into "Class" and
    /// "field"; instance fields are set on the newest active component, static fields with no
    /// target.
    /// </summary>
    static void Set(string path, string value)
    {
        var dot = path.LastIndexOf('.');
        var field = Scripts.GetType(path.Substring(0, dot), true).GetField(path.Substring(dot + 1));
        var target = field.IsStatic ? null : Newest(field.DeclaringType);
        field.SetValue(target, Parse(value, field.FieldType));
    }

    static object Parse(string text, Type type)
    {
        // Enums parse by member name; anything else converts with the invariant culture, so "1.5"
        // reads the same under every locale.
        return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static void Show()
    {
        // Each active object prints as a slash path from its root, then its Text in quotes and its
        // sprite name in brackets, for example SceneLobby/CouponLabel "…".
        foreach (var go in GameLoop.GameObjects.Where(go => go.activeInHierarchy))
        {
            var path = go.name;
            for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            var text = go.GetComponent<Text>();
            var image = go.GetComponent<Image>();
            Console.WriteLine(path + (text ? " \"" + text.text + "\"" : "") + (image && image.sprite ? " [" + image.sprite.name + "]" : ""));
        }
    }

    public static void LoadScene(string scene, int gid)
    {
        // The old root goes first; for the lobby case BuildLobby makes the new one, already
        // active.
        UnityEngine.Object.Destroy(sceneRoot);
        if (scene == "lobby")
        {
            BuildLobby(true);
            return;
        }
        // The level number is set before the scene is built, because GameMain.Start loads the map
        // for CurrentLevelNo.
        MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo = gid;
        sceneRoot = new GameObject("SceneGame");
        // The root stays inactive while it is built, so that under Unity's rules the components'
        // Awake runs only at the end, after their references are filled.
        sceneRoot.SetActive(false);
        var mainCamera = Child(sceneRoot, "MainCamera").AddComponent<Camera>();
        // Camera.main looks for this tag.
        mainCamera.gameObject.tag = "MainCamera";
        var ui = Child(sceneRoot, "PanelGameUI");
        ui.AddComponent<CanvasScaler>();
        ui.AddComponent<CPanelGameUI>();
        Child(sceneRoot, "Map").AddComponent<MapData>();
        var board = Child(sceneRoot, "Board").AddComponent<BoardManager>();
        // Cells are laid out from this origin, x to the right and y downward: cell (2,3) at
        // cellSize 1 sits at (-2,1,0).
        board.transform.position = new Vector3(-4, 4, 0);
        var guide = Child(sceneRoot, "TutorialGuide");
        guide.AddComponent<CanvasScaler>();
        guide.AddComponent<Canvas>().enabled = false;
        var tutorialGuide = guide.AddComponent<TutorialGuide>();
        // The canvas is assigned before Fill, so Fill leaves the field alone instead of creating a
        // blank child canvas.
        tutorialGuide.CurrentCanvas = guide.GetComponent<Canvas>();
        guide.SetActive(false);
        var gameMain = Child(sceneRoot, "GameMain").AddComponent<GameMain>();
        // Set before Fill for the same reason, so GameMain uses the guide built above.
        gameMain.tutorialGuide = tutorialGuide;
        Fill(board);
        Fill(tutorialGuide);
        Fill(gameMain);
        // UIGameCamera exists only after Fill(gameMain); layer 5 is Unity's built-in UI layer.
        gameMain.UIGameCamera.gameObject.layer = 5;
        // Activation runs Awake for the scene's components, and Start follows after it.
        sceneRoot.SetActive(true);
    }

    /// <summary>
    /// The lobby always becomes sceneRoot, so the first LoadScene call also destroys the lobby that
    /// BuildStart made.
    /// </summary>
    static GameObject BuildLobby(bool active)
    {
        sceneRoot = new GameObject("SceneLobby");
        sceneRoot.SetActive(active);
        // Only the lobby and the event-spin icon get their fields filled.
        Fill(sceneRoot.AddComponent<SceneLobby>());
        Fill(Child(sceneRoot, "LobbyIconEventSpin").AddComponent<LobbyIconEventSpin>());
        Child(sceneRoot, "LobbyIconRemoveAd").AddComponent<LobbyIconRemoveAd>();
        Child(sceneRoot, "BlackFridayDeco").AddComponent<BlackFridayDecoRoot>();
        var coupon = Child(sceneRoot, "CouponLabel");
        coupon.AddComponent<Text>();
        coupon.AddComponent<UpdateCoupon>();
        return sceneRoot;
    }

    /// <summary>
    /// Builds the shared UI managers under one Canvas object, plus an inactive holder that keeps
    /// the popup templates.
    /// </summary>
    static void BuildManagers()
    {
        var canvas = new GameObject("Canvas");
        var ui = Child(canvas, "UIManager").AddComponent<UIManager>();
        Fill(ui);
        // These objects exist only because Fill made them just above; they start hidden, including
        // the blocker that Fill made inside tutorialBlockerEvent.
        foreach (var go in new[] { ui.ObjLoading, ui.ObjCoinCurrencyMenu, ui.ObjCouponCurrencyMenu, ui.ObjGetCoinEffect, ui.tutorialBlockerEvent.ObjBlockerEventSpin })
            go.SetActive(false);
        var effect = Child(canvas, "UIOverlayEffectManager").AddComponent<UIOverlayEffectManager>();
        Fill(effect);
        // The reward effect image is likewise created by Fill and starts hidden.
        effect.ImageRewardEffect.gameObject.SetActive(false);
        var sound = Child(canvas, "SoundSFX").AddComponent<SoundSFX>();
        // Three blank clips named after the sounds, so lookups by name find a clip.
        sound.clips = new[] { "ButtonClick", "SR_Lobby_wheel_loop", "SR_Lobby_wheel_end" }.Select(n => new AudioClip { name = n }).ToArray();

        var prefabs = new GameObject("Prefabs");
        // Popups are built under this inactive object, so they serve as templates and never wake
        // up themselves.
        prefabs.SetActive(false);
        var popupManager = Child(canvas, "PopupManager").AddComponent<PopupManager>();
        foreach (PopupType type in Enum.GetValues(typeof(PopupType)))
        {
            if (type == PopupType.None) continue;
            // Each type uses the script class of the same name when there is one; PopupAdRemove
            // maps to PopupRemoveAd, and any other type falls back to the base Popup.
            var popupClass = type == PopupType.PopupAdRemove ? typeof(PopupRemoveAd) : Scripts.GetType(type.ToString()) ?? typeof(Popup);
            var popup = (Popup)Child(prefabs, type.ToString()).AddComponent(popupClass);
            popup.popupType = type;
            // Base popups get a Message text holding their type name, so Show reveals which popup
            // is open.
            if (popupClass == typeof(Popup)) Child(popup.gameObject, "Message").AddComponent<Text>().text = type.ToString();
            Fill(popup);
            popupManager.listPopupPrefab.Add(popup);
        }
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// The scene's serialized references: each empty public field gets a blank child object with the
    /// component it asks for; templates (fields named prefab) stay inactive.
    /// </summary>
    static void Fill(Component component)
    {
        // Only public instance fields declared by the scripts are filled, so inherited engine
        // fields are skipped; values already set are kept.
        foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.DeclaringType.Assembly == Scripts))
        {
            var value = field.GetValue(component);
            var type = field.FieldType;
            if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType()))
            {
                // A null array gets three elements and an existing array keeps its length with
                // only its null slots filled; for example, a null field "icons" gets children
                // icons0, icons1 and icons2.
                var array = (Array)value ?? Array.CreateInstance(type.GetElementType(), 3);
                for (var i = 0; i < array.Length; i++)
                    array.SetValue(array.GetValue(i) ?? Make(component, field.Name + i, type.GetElementType()), i);
                field.SetValue(component, array);
            }
            else if (value is IList list && list.Count == 0 && typeof(UnityEngine.Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                for (var i = 0; i < 5; i++) list.Add(Make(component, field.Name + i, type.GetGenericArguments()[0]));
            }
            else if (value == null && typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                field.SetValue(component, Make(component, field.Name, type));
            }
        }
    }

    static object Make(Component owner, string name, Type type)
    {
        // Sprites get no object of their own, only a name.
        if (type == typeof(Sprite)) return new Sprite { name = name };
        var go = Child(owner.gameObject, name);
        // Any field name containing "prefab", in any case, gives an inactive template.
        if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) go.SetActive(false);
        // Reward item templates get the icon and count children that their users look for.
        if (name == "rewardItemPrefab")
        {
            Child(go, "IconImage").AddComponent<Image>();
            Child(go, "Count").AddComponent<Text>();
        }
        // List fields get a Grid child with a layout group.
        if (name.StartsWith("listItem")) Child(go, "Grid").AddComponent<GridLayoutGroup>();
        if (type == typeof(GameObject)) return go;
        var component = go.AddComponent(type);
        // Only script components are filled, and recursively, so nested references are built too;
        // engine components such as Text are left blank.
        if (component is MonoBehaviour && type.Assembly == Scripts) Fill(component);
        return component;
    }
}
