// The example: stands in for the Unity player. It builds the scene in code (the scene file is not in the
// repository), with blank placeholders for the prefab's art, the number sprites and the two sounds; it runs
// frames, turns typed commands into touches and button presses, and prints the screen read off the scene.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Column spacing is Size scaled by 0.866, so 2.2 * 0.866 = 1.9052 world units between column
    /// centres; Load and Display both use it to place and read cells.
    /// </summary>
    const float Size = 2.2f;//格子上下间距（世界单位）
    const float Column = Size * 0.866f;//竖线左右间距
    /// <summary>
    /// Printed for unknown commands and for swipe or volume with the wrong number of arguments.
    /// </summary>
    const string Usage = "commands: swipe DX DY | menu | reset | return | withdraw | over | vertical | horizontal | volume V | quit";
    /// <summary>
    /// The two roots that Settle compares between frames and that Display reads; both are set by
    /// Load.
    /// </summary>
    static GameObject view, canvas;

    /// <summary>
    /// Engine.Clear runs first, so a repeated call starts from an empty scene with time zero, no
    /// touches, no Camera.main and PlayerPrefs reloaded from disk. The camera is created first so
    /// that it becomes Camera.main. The scripts on Game are added last because AddComponent runs
    /// Awake at once, and by then the View and Canvas objects they might look up already exist.
    /// </summary>
    public static void Load(int width, int height)
    {
        Engine.Clear();
        Screen.width = width;
        Screen.height = height;
        var camera = new GameObject("Main Camera");
        camera.transform.localPosition = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographicSize = CamereSetting.designOrthographicSize;
        camera.AddComponent<CamereSetting>();

        //空白占位：数字图片按数值命名，预制体没有美术
        for (int i = 0; i <= Manager.Count; i++)
        {
            // Index i runs from 0 up to and including Manager.Count, and each sprite is named 2 <<
            // i: i = 0 gives "2", i = 3 gives "16". Cell returns this name, so the board shows
            // tile values.
            Resources.Add("Image/number/" + i, new Sprite { name = (2 << i).ToString() });
        }
        var prefab = new GameObject("Mobile");
        prefab.AddComponent<SpriteRenderer>();
        Child(prefab, "number").AddComponent<SpriteRenderer>();
        prefab.AddComponent<Mobile>();
        // Resources.Add takes the prefab out of the scene roots, so its Mobile never gets Start or
        // Update; only its copies do.
        Resources.Add("Prefab/Mobile", prefab);

        var game = new GameObject("Game");
        game.AddComponent<Calculate>();
        //按Calculate的竖线表摆放19个格子：从左至右，从上至下
        view = new GameObject("View");
        var root = Child(view, "HexagonParent");
        for (int x = 0; x < 5; x++)
        {
            var line = Calculate.Hexagons[0][x];
            for (int y = 0; y < line.Length; y++)
            {
                // Columns x = 0..4 sit at (x - 2) * Column, so column 0 is at -3.81 and column 2
                // at 0. Each column is centred vertically: a line of 5 runs from y = 4.4 at its
                // first cell down to -4.4, and a line of 3 runs from 2.2 to -2.2. Each cell is
                // named after its index.
                Child(root, line[y].index.ToString()).transform.localPosition = new Vector3((x - 2) * Column, ((line.Length - 1) / 2f - y) * Size, 0);
            }
        }
        var range = Child(view, "InputRange");
        // The four markers sit three cell steps from the centre: Up and Down at ±6.6, Left and
        // Right at ±5.7156.
        Child(range, "Up").transform.localPosition = new Vector3(0, 3 * Size, 0);
        Child(range, "Down").transform.localPosition = new Vector3(0, -3 * Size, 0);
        Child(range, "Left").transform.localPosition = new Vector3(-3 * Column, 0, 0);
        Child(range, "Right").transform.localPosition = new Vector3(3 * Column, 0, 0);

        canvas = new GameObject("Canvas");
        Child(canvas, "Top").AddComponent<Text>();
        Child(Child(canvas, "ScoreParent"), "Score").AddComponent<Text>().text = "0";
        var menu = Child(canvas, "Menu");
        // An x offset of a full designWidth puts the menu outside InView's half-width test, so the
        // menu starts hidden. GameOverReset below is hidden the same way on the other side.
        menu.transform.localPosition = new Vector3(CamereSetting.designWidth, 0, 0);
        Child(Child(menu, "Reset"), "Text").AddComponent<Text>().text = "重新开始";
        Child(Child(menu, "Return"), "Text").AddComponent<Text>().text = "返回";
        Child(Child(menu, "Sound"), "Slider").AddComponent<Slider>();
        var direction = Child(menu, "Direction");
        Child(direction, "Horizontal").AddComponent<Image>();
        Child(direction, "Vertical").AddComponent<Image>();
        Child(canvas, "GameOverReset").transform.localPosition = new Vector3(-CamereSetting.designWidth, -1600, 0);
        var tags = Child(canvas, "WithdrawTag");
        for (int i = 0; i < WithdrawTag.WithdrawCount; i++)
        {
            // The tag images must exist before WithdrawTag is added, because its Awake runs at
            // once.
            Child(tags, "Tag" + i).AddComponent<Image>();
        }
        tags.AddComponent<WithdrawTag>();

        game.AddComponent<AudioSource>();
        var manager = game.AddComponent<Manager>();
        // These names are what AudioSource.Play prints.
        manager.combineAudio = new AudioClip { name = "combine" };
        manager.unCombineAudio = new AudioClip { name = "move" };
        game.AddComponent<UiManager>();
        game.AddComponent<Record>();
        game.AddComponent<MobileParent>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // Passing false keeps the child's local position at zero, relative to the parent, instead
        // of holding its world position.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    //跑帧直到画面静止
    public static void Settle()
    {
        string last = null;
        // The loop ends after 10 frames in a row with an unchanged state string, or after 3000
        // frames (60 s of frame time at 0.02 s each). On the first frame, last is null, so quiet
        // resets to 0; settling therefore takes at least 11 frames.
        for (int quiet = 0, frames = 0; quiet < 10 && frames < 3000; frames++)
        {
            Engine.Frame();
            string now = State(view.transform) + State(canvas.transform);
            quiet = now == last ? quiet + 1 : 0;
            last = now;
        }
    }

    static string State(Transform transform)
    {
        // Vector3 prints with two decimals, so a move smaller than about 0.005 does not count as a
        // change. Image colours and the slider are not part of the state.
        var state = new StringBuilder().Append(transform.position).Append(transform.localScale).Append(transform.localEulerAngles);
        for (int i = 0; i < transform.childCount; i++)
        {
            state.Append(State(transform.GetChild(i)));
        }
        return state.Append(transform.GetComponent<Text>()?.text).ToString();
    }

    //手指移动dx, dy像素（y向上）
    static void Swipe(float dx, float dy)
    {
        // One Began frame and five Moved frames, each carrying a fifth of the distance, then one
        // Ended frame. For example, "swipe 100 0" gives five moves of 20 px over 7 frames.
        Finger(TouchPhase.Began, Vector2.zero);
        for (int i = 0; i < 5; i++)
        {
            Finger(TouchPhase.Moved, new Vector2(dx / 5, dy / 5));
        }
        Finger(TouchPhase.Ended, Vector2.zero);
        // Clearing the touches means later frames see no finger; otherwise the Ended touch would
        // repeat on every frame.
        Input.touches = new Touch[0];
    }

    static void Finger(TouchPhase phase, Vector2 delta)
    {
        Input.touches = new[] { new Touch { phase = phase, deltaPosition = delta } };
        Engine.Frame();
    }

    //执行一条命令，quit时返回false
    public static bool Run(string command)
    {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0] == "quit")
        {
            return words.Length == 0;//空行继续，quit结束
        }
        float dx = 0, dy = 0;
        // dx takes the first number and dy the second, if there is one. "swipe 50" parses but has
        // only two words, so it falls to the usage line. Parsing relies on the invariant culture
        // set in Main.
        bool numbers = words.Length > 1 && float.TryParse(words[1], out dx) && (words.Length < 3 || float.TryParse(words[2], out dy));
        bool menuButton = Array.IndexOf(new[] { "reset", "return", "vertical", "horizontal", "volume" }, words[0]) > -1;
        // && binds tighter than ||, so menu commands need the menu in view and "over" needs the
        // game over panel in view. "menu" and "withdraw" are never refused here.
        if (menuButton && !InView("Canvas/Menu") || words[0] == "over" && !InView("Canvas/GameOverReset"))
        {
            Console.WriteLine("that button is not on the screen");
            return true;
        }
        switch (words[0])
        {
            case "swipe" when numbers && words.Length == 3: Swipe(dx, dy); break;
            case "menu": UiManager.Get.ChangeMenu(true); break;
            case "reset": UiManager.Get.GameReset(); break;
            case "return": UiManager.Get.Return(); break;
            case "withdraw": Manager.Get.Withdraw(); break;
            case "over": UiManager.Get.OverReset(); break;
            case "vertical": Record.record.ChangeDirection(true); break;
            case "horizontal": Record.record.ChangeDirection(false); break;
            // The slider clamps its value, so "volume 2" stores 1.
            case "volume" when numbers && words.Length == 2: Find<Slider>("Canvas/Menu/Sound/Slider").value = dx; break;
            default: Console.WriteLine(Usage); return true;
        }
        // Each accepted command runs frames until the scene is still, then prints the screen.
        Settle();
        Console.WriteLine(Display());
        return true;
    }

    static T Find<T>(string path) where T : Component => GameObject.Find(path).GetComponent<T>();

    /// <summary>
    /// Only local x is tested: a panel at x = designWidth or -designWidth is hidden, and a panel at
    /// 0 is in view.
    /// </summary>
    public static bool InView(string path) => Mathf.Abs(GameObject.Find(path).transform.localPosition.x) < CamereSetting.designWidth / 2;

    //格子上的图块数字，空格为"."
    public static string Cell(int index)
    {
        // The tile on a cell is found by position: the first Mobile under Manager.Root whose world
        // position is within 0.01 of the cell. Children without a Mobile are skipped.
        var cell = MobileParent.Get.Bottoms[index];
        for (int i = 0; i < Manager.Root.childCount; i++)
        {
            var mobile = Manager.Root.GetChild(i).GetComponent<Mobile>();
            if (mobile != null && Vector3.Distance(mobile.transform.position, cell.position) < 0.01f)
            {
                return mobile.number.sprite.name;
            }
        }
        return ".";
    }

    public static string Display()
    {
        var screen = new StringBuilder();
        screen.AppendLine($"score {UiManager.Get.Score.text}   best {Find<Text>("Canvas/Top").text}");
        var rows = new StringBuilder[9];
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = new StringBuilder(new string(' ', 40));
        }
        for (int i = 0; i < Manager.Count; i++)
        {
            // Positions are taken relative to the view's position, but the view's turn is still in
            // them, so a turned board prints turned.
            var position = MobileParent.Get.Bottoms[i].position - view.transform.position;
            string text = Cell(i);
            // Row = 4 + round(-y / 1.1): y = 4.4 gives row 0, y = 0 gives row 4, and y = -4.4
            // gives row 8. Column = 18 + round(x / Column * 6), minus half the text length to
            // centre it: x = -3.81 gives 6, or 5 for "16".
            int row = 4 + (int)Math.Round(-position.y / (Size / 2)), at = 18 + (int)Math.Round(position.x / Column * 6) - text.Length / 2;
            // Remove and then Insert overwrite in place, so each row stays 40 characters wide.
            rows[row].Remove(at, text.Length).Insert(at, text);
        }
        foreach (var row in rows)
        {
            screen.AppendLine(row.ToString().TrimEnd());
        }
        int red = 0;
        foreach (var tag in WithdrawTag.Get.Tags)
        {
            // Only tags whose colour is exactly Color.red are counted.
            red += tag.GetComponent<Image>().color.Equals(Color.red) ? 1 : 0;
        }
        screen.AppendLine($"undo tags red: {red} of {WithdrawTag.WithdrawCount}");
        screen.AppendLine($"menu {(InView("Canvas/Menu") ? "in view" : "hidden")}, game over panel {(InView("Canvas/GameOverReset") ? "in view" : "hidden")}");
        screen.AppendLine($"menu buttons: {Find<Text>("Canvas/Menu/Reset/Text").text} / {Find<Text>("Canvas/Menu/Return/Text").text}");
        return screen.Append($"board angle {view.transform.localEulerAngles.z:0.#}, volume {Find<Slider>("Canvas/Menu/Sound/Slider").value}").ToString();
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // The invariant culture makes typed numbers and printed vectors use '.', and UTF-8 output
        // lets the Chinese button texts print.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.OutputEncoding = Encoding.UTF8;
        // TryParse writes straight into Screen.width and Screen.height. If either parse fails,
        // size is false and Load resets the screen to 1080×1920.
        bool size = args.Length == 2 && int.TryParse(args[0], out Screen.width) && int.TryParse(args[1], out Screen.height);
        Scene.Load(size ? Screen.width : 1080, size ? Screen.height : 1920);
        Scene.Settle();
        Console.WriteLine($"camera orthographic size {Camera.main.orthographicSize:0.###}");
        Console.WriteLine(Scene.Display());
        string line;
        // The loop stops at end of input or on "quit".
        while ((line = Console.ReadLine()) != null && Scene.Run(line))
        {
        }
    }
}
