// The example's scenes in build order, each builder creating what the scripts look up (tags, children, the
// objects behind public fields) and wiring the toggles and animation events as the Unity scenes do.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class Scenes
{
    /// <summary>
    /// Every object Make created while the current scene was being built. The list is cleared
    /// before each build, and Find uses it to reach inactive objects that GameObject.Find skips.
    /// </summary>
    static List<GameObject> made = new List<GameObject>();
    /// <summary>
    /// Created once in Register and shared by all scenes: the player's and enemies' particles, and
    /// the prefabs handed to InfinitySpawner.
    /// </summary>
    static GameObject particles, enemyPrefab, shieldPrefab;
    /// <summary>
    /// One font object shared by TutorialZone and LevelSelect.
    /// </summary>
    static Font ru;

    /// <summary>
    /// Registers the 52 scenes: 0 "logo", 1 "Menu", 2 "LevelSelect", 3..50 the levels "1".."48", 51 "Infinity".
    /// </summary>
    public static void Register()
    {
        ru = new Font { name = "ru" };
        particles = Engine.NewPrefab("Particles");
        particles.AddComponent<ParticleSystem>();
        enemyPrefab = EquipEnemy(Engine.NewPrefab("Enemy"));
        shieldPrefab = EquipShield(Engine.NewPrefab("LightShield"));
        Add("logo", BuildLogo);
        Add("Menu", BuildMenu);
        Add("LevelSelect", BuildLevelSelect);
        // Build indices 3 to 50 get the names "1" to "48", and only "1" is the tutorial.
        for (int i = 1; i <= 48; i++)
        {
            // The loop variable of a for loop is one variable shared by all iterations, so each
            // lambda captures its own copy here. Capturing i directly would make every level see
            // the final value 49.
            bool tutorial = i == 1;
            Add(i.ToString(), () => BuildLevel(tutorial));
        }
        Add("Infinity", BuildInfinity);
    }

    /// <summary>
    /// The active object of that name, else a hidden one of the current scene (as a button holds it); null if none.
    /// </summary>
    public static GameObject Find(string name)
    {
        // The `g &&` test uses Unity's object truth test, so destroyed objects left in the list
        // are skipped.
        return GameObject.Find(name) ?? made.Find(g => g && g.name == name);
    }

    static void Add(string name, Action build)
    {
        // The list is cleared before building so that it holds only the new scene's objects.
        Engine.AddScene(name, () => { made.Clear(); build(); });
    }

    static GameObject Make(string name, Transform parent, Vector3 position, params Type[] components)
    {
        // RectTransform is passed to the constructor so the object is created with it in place of
        // a plain Transform. Every other type is added after the parent and position are set.
        GameObject g = new GameObject(name, Array.FindAll(components, c => c == typeof(RectTransform)));
        g.transform.parent = parent;
        // With a null parent the object sits at the scene root, so its local position is also its
        // world position.
        g.transform.localPosition = position;
        foreach (Type c in components) if (c != typeof(RectTransform)) g.AddComponent(c);
        made.Add(g);
        return g;
    }

    /// <summary>
    /// Maps a flat layout onto the XZ ground plane at height 0; for example, At(0, -4) gives (0, 0,
    /// -4).
    /// </summary>
    static Vector3 At(float x, float z) { return new Vector3(x, 0, z); }

    static Text Label(string name, Transform parent, string text)
    {
        Text t = Make(name, parent, Vector3.zero, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    static Toggle Switch(string name, Transform parent, Action<bool> changed)
    {
        Toggle t = Make(name, parent, Vector3.zero, typeof(Toggle)).GetComponent<Toggle>();
        t.onValueChanged = changed;
        return t;
    }

    static Image Picture(string name, Transform parent, bool on)
    {
        Image i = Make(name, parent, Vector3.zero, typeof(Image)).GetComponent<Image>();
        i.enabled = on;
        return i;
    }

    static ParticleSystem Emitter(string name, Transform parent, Vector3 position, float rate)
    {
        ParticleSystem p = Make(name, parent, position, typeof(ParticleSystem), typeof(Renderer)).GetComponent<ParticleSystem>();
        ParticleSystem.EmissionModule e = p.emission;
        // EmissionModule is a struct, but as in Unity its setters write through to the particle
        // system p.
        e.rate = new ParticleSystem.MinMaxCurve(rate);
        return p;
    }

    static Camera MainCamera(params Type[] effects)
    {
        GameObject g = Make("Camera", null, new Vector3(0, 10, 0), typeof(Camera));
        // The MainCamera tag is what Camera.main looks up.
        g.tag = "MainCamera";
        foreach (Type e in effects) g.AddComponent(e);
        return g.GetComponent<Camera>();
    }

    static void Fade()
    {
        // The fade image starts disabled and is found by its "Fade" tag.
        Picture("Fade", null, false).gameObject.tag = "Fade";
    }

    static GameObject Block(string name, string tag, Vector3 position, Vector3 size, params Type[] components)
    {
        GameObject g = Make(name, null, position, components);
        g.tag = tag;
        BoxCollider c = g.AddComponent<BoxCollider>();
        c.size = size;
        return g;
    }

    static Player Ball(Vector3 position, bool menu)
    {
        GameObject g = Make("Player", null, position, typeof(SphereCollider), typeof(Rigidbody), typeof(Player));
        g.tag = "Player";
        // The menu ball's collider is a trigger, while in levels it is solid. The menu ball
        // returns before getting a FieldOfView.
        g.GetComponent<SphereCollider>().isTrigger = menu;
        Player p = g.GetComponent<Player>();
        p.particles = particles;
        p.l = Make("Light", g.transform, Vector3.zero, typeof(Light)).GetComponent<Light>();
        p.PTrail = Emitter("Trail", g.transform, Vector3.zero, 10);
        p.TailMat = new Material { name = "Tail" };
        p.EcoTailMat = new Material { name = "EcoTail" };
        if (menu) return p;
        FieldOfView f = g.AddComponent<FieldOfView>();
        f.viewRadius = 6;
        // A radius of 6 and an angle of 360 give a full circle of view around the ball.
        f.viewAngle = 360;
        f.meshResolution = 0.2f;
        f.edgeResolveIterations = 4;
        f.edgeDstThreshold = 0.5f;
        // The mask selects layer 8 alone, the layer given to the wall, pile, mover and box in
        // BuildLevel and to the obstacle in BuildInfinity.
        f.obstacleMask = 1 << 8;
        f.viewMeshFilter = Make("ViewMesh", g.transform, Vector3.zero, typeof(MeshFilter)).GetComponent<MeshFilter>();
        return p;
    }

    static GameObject EquipEnemy(GameObject g)
    {
        g.tag = "Enemy";
        Emitter("Smoke", g.transform, Vector3.zero, 10);
        g.AddComponent<NavMeshAgent>();
        // Kinematic, so physics does not push the enemy.
        g.AddComponent<Rigidbody>().isKinematic = true;
        g.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1, 0.8f);
        g.AddComponent<Enemy>().particles = particles;
        return g;
    }

    static GameObject EquipShield(GameObject g)
    {
        ParticleSystem p = g.AddComponent<ParticleSystem>();
        ParticleSystem.EmissionModule e = p.emission;
        e.rate = new ParticleSystem.MinMaxCurve(0);
        ParticleSystem.ShapeModule s = p.shape;
        s.radius = 0.1f;
        // The shield's nav-mesh obstacle starts disabled, and its emission rate is set to 0 above.
        g.AddComponent<NavMeshObstacle>().enabled = false;
        g.AddComponent<SphereCollider>().isTrigger = true;
        g.AddComponent<LightShield>();
        return g;
    }

    static GameManager Manager(TutorialZone.Level tip)
    {
        GameObject g = Make("GameManager", null, Vector3.zero, typeof(Animator), typeof(GameManager));
        g.tag = "GameManager";
        // Ties the manager animator's "skip" clip to LoadNextLevel.
        Engine.TieClip(g.GetComponent<Animator>(), "skip", "LoadNextLevel");
        GameManager gm = g.GetComponent<GameManager>();
        gm.WatchIcon = Picture("WatchIcon", g.transform, false);
        gm.LevelName = Label("LevelName", g.transform, "");
        gm.Info = Make("Info", g.transform, Vector3.zero, typeof(TutorialZone));
        TutorialZone z = gm.Info.GetComponent<TutorialZone>();
        z.TutorialForLevel = tip;
        z.ru = ru;
        z.TutorailPage = Make("TutorialPage", gm.Info.transform, Vector3.zero, typeof(Animator));
        z.t = Label("TutorialText", z.TutorailPage.transform, "");
        z.SkipIm = Picture("SkipIcon", z.TutorailPage.transform, false);
        // The tutorial page starts hidden. The info object stays active only for the Level1 tip,
        // that is, only in the tutorial level.
        z.TutorailPage.SetActive(false);
        gm.Info.SetActive(tip == TutorialZone.Level.Level1);
        return gm;
    }

    static void BuildLogo()
    {
        GameObject g = Make("logo", null, Vector3.zero, typeof(Animator), typeof(logo));
        Animator a = g.GetComponent<Animator>();
        // The logo animator starts disabled, and the logo script receives it through its field a.
        a.enabled = false;
        g.GetComponent<logo>().a = a;
        Engine.TieClip(a, null, "load");
    }

    static void BuildMenu()
    {
        Make("LevelManager", null, Vector3.zero, typeof(LevelManager)).tag = "LevelManager";
        Make("Audio", null, Vector3.zero, typeof(AudioSource), typeof(Audio)).tag = "Audio";
        Camera cam = MainCamera(typeof(BloomOptimized));
        Player p = Ball(Vector3.zero, true);
        MenuController mc = p.gameObject.AddComponent<MenuController>();
        mc.LightShield = Emitter("LightShield", p.transform, Vector3.zero, 150);
        mc.LightShield.gameObject.AddComponent<NavMeshObstacle>();
        mc.Waypoint = Make("Waypoints", null, Vector3.zero).transform;
        Make("Waypoint0", mc.Waypoint, Vector3.zero);
        // Waypoint0 sits at the centre, and eight more lie on a circle of radius 3, one every 45°;
        // for example, i = 2 gives At(3cos90°, 3sin90°) ≈ (0, 0, 3).
        for (int i = 0; i < 8; i++) Make("Waypoint" + (i + 1), mc.Waypoint, At(3 * Mathf.Cos(i * Mathf.Deg2Rad * 45), 3 * Mathf.Sin(i * Mathf.Deg2Rad * 45)));
        EquipEnemy(Make("Enemy", null, At(4, 3)));
        EquipEnemy(Make("Enemy", null, At(-5, -3)));
        // Twenty enemies on a circle of radius 11, one every 18°, so i = 5 lands near (0, 0, 11).
        for (int i = 0; i < 20; i++) EquipEnemy(Make("Enemy", null, At(11 * Mathf.Cos(i * Mathf.Deg2Rad * 18), 11 * Mathf.Sin(i * Mathf.Deg2Rad * 18))));

        GameObject g = Make("Menu", null, Vector3.zero, typeof(Animator), typeof(Menu));
        g.tag = "Menu";
        Menu m = g.GetComponent<Menu>();
        Animator a = g.GetComponent<Animator>();
        // Both the "Play" and the "Infinity" clips are tied to LoadLevel.
        Engine.TieClip(a, "Play", "LoadLevel");
        Engine.TieClip(a, "Infinity", "LoadLevel");
        m.cam = cam;
        m.p = p;
        m.audioT = Switch("Music", g.transform, m.SwitchMusic);
        m.effectsT = Switch("Effects", g.transform, m.SwitchEffects);
        m.EcoT = Switch("Eco", g.transform, m.ChangeFPSLimit);
        m.ColourToggle = Make("ColourToggle", g.transform, Vector3.zero).transform;
        string[] colours = { "Yellow", "LightYellow", "White", "Cyan", "Magenta" };
        for (int i = 0; i < colours.Length; i++)
        {
            // Shifting by two maps the colours to ids -2 to 2: Yellow -2, LightYellow -1, White 0,
            // Cyan 1, Magenta 2.
            int id = i - 2;
            // The toggle is created with no handler and given one afterwards, because the handler
            // needs t itself to tell it apart from its siblings.
            Toggle t = Switch(colours[i], m.ColourToggle, null);
            t.onValueChanged = on =>
            {
                // Only turning a colour on acts: it switches the other colour toggles off and
                // recolours the ball, which makes the colours behave as a one-of-five group.
                if (!on) return;
                foreach (Transform other in m.ColourToggle) if (other != t.transform) other.GetComponent<Toggle>().isOn = false;
                p.ChangeColor(id);
            };
        }
        // Placed 25 units below the menu's origin and scaled to three quarters.
        m.DifficultIm = (RectTransform)Make("DifficultIm", g.transform, new Vector3(0, -25, 0), typeof(RectTransform)).transform;
        m.DifficultIm.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        m.DifText = Label("DifText", g.transform, "Normal");
        m.UnlockButton = Make("UnlockButton", g.transform, Vector3.zero);
        m.RemoveButton = Make("RemoveButton", g.transform, Vector3.zero);
        m.InfinityLevel = Make("InfinityLevel", g.transform, Vector3.zero);
        m.RestoreIcon = Make("RestoreIcon", g.transform, Vector3.zero);

        GameObject so = Make("Settings", null, Vector3.zero, typeof(Animator), typeof(Settings));
        Settings s = so.GetComponent<Settings>();
        s.MenuA = a;
        s.VK = Make("VK", so.transform, Vector3.zero);
        s.UnlockAll = Make("UnlockAll", so.transform, Vector3.zero);
        s.StickT = Switch("Stick", so.transform, s.SwitchStick);
        // The settings panel starts inactive; Find can still reach it through the made list.
        so.SetActive(false);
    }

    static void BuildLevelSelect()
    {
        GameObject g = Make("LevelSelect", null, Vector3.zero, typeof(Animator), typeof(LevelSelect));
        g.tag = "LevelSelect";
        LevelSelect ls = g.GetComponent<LevelSelect>();
        ls.Cam = MainCamera();
        // A second camera at the same spot as the main one, held in its own field.
        ls.ShareCam = Make("ShareCamera", null, new Vector3(0, 10, 0), typeof(Camera)).GetComponent<Camera>();
        ls.ru = ru;
        GameObject infinity = Make("InfinityButton", g.transform, Vector3.zero, typeof(Animator));
        ls.ShAnim = infinity.GetComponent<Animator>();
        ls.InfinityText = Label("InfinityText", infinity.transform, "Infinity");
        ls.ShareText = Label("ShareText", g.transform, "If you like the game and want new levels, share it with your friends, and 16 levels will be added.");
        ls.LevelSlider = (RectTransform)Make("LevelSlider", g.transform, Vector3.zero, typeof(RectTransform)).transform;
        ls.LevelPanel = (RectTransform)Make("LevelPanel", ls.LevelSlider, Vector3.zero, typeof(RectTransform)).transform;
        // Forty-eight level buttons named "1" to "48", each tagged Level, with a number label and
        // a hidden Complete image.
        for (int i = 1; i <= 48; i++)
        {
            GameObject b = Make(i.ToString(), ls.LevelPanel, Vector3.zero);
            b.tag = "Level";
            Label("Text", b.transform, i.ToString());
            Picture("Complete", b.transform, false);
        }
        ls.UnlockPanel = Make("UnlockPanel", g.transform, Vector3.zero, typeof(Animator));
        ls.Header = Label("Header", ls.UnlockPanel.transform, "Locked");
        ls.info = Label("InfoText", ls.UnlockPanel.transform, "Complete the previous level to open this one, watch a video to open it, or open all levels.");
        // The unlock panel starts hidden.
        ls.UnlockPanel.SetActive(false);
        Fade();
    }

    static void BuildLevel(bool tutorial)
    {
        MainCamera(typeof(BloomOptimized), typeof(Antialiasing));
        GameManager gm = Manager(tutorial ? TutorialZone.Level.Level1 : TutorialZone.Level.ChangeDifficulty);
        gm.tutorial = tutorial;
        // The ball starts at (0, 0, -4), the key at the origin and the exit at (0, 0, 4), all on
        // the z axis.
        Ball(At(0, -4), false);
        Make("Key", null, At(0, 0), typeof(Key)).AddComponent<BoxCollider>().isTrigger = true;
        BoxCollider door = Block("Exit", "Exit", At(0, 4), Vector3.one, typeof(ExitDoor)).GetComponent<BoxCollider>();
        door.isTrigger = true;
        // The exit's trigger starts disabled; both tutorial lights also hold this collider as c.
        door.enabled = false;
        Make("Projector", door.transform, Vector3.zero, typeof(Projector)).GetComponent<Projector>().fieldOfView = 5;
        EquipEnemy(Make("Enemy", null, At(-7, 2)));
        // A wall 14 long along z at x = -4.5, on layer 8, so it blocks the ball's view.
        Block("Obstacle", "Obstacle", At(-4.5f, 0.5f), new Vector3(1, 2, 14)).layer = 8;
        GameObject spike = Block("Spike", "Spike", At(2.5f, 2), Vector3.one);
        GameObject pile = Block("Pile", "Untagged", At(4, 0), Vector3.one, typeof(PileMove));
        pile.layer = 8;
        // The pile moves toward (4, 0, 2) at speed 1.
        pile.GetComponent<PileMove>().ToPosition = At(4, 2);
        pile.GetComponent<PileMove>().speed = 1;
        GameObject laser = Make("Laser", null, At(-3, -4.5f), typeof(LineRenderer), typeof(Laser));
        // The laser is turned 225° about the vertical axis.
        laser.transform.eulerAngles = new Vector3(0, 225, 0);
        laser.GetComponent<LineRenderer>().SetWidth(0.1f, 0.1f);
        FloorButton button = Block("FloorButton", "Untagged", At(2, -4), new Vector3(1, 0.2f, 1), typeof(FloorButton)).GetComponent<FloorButton>();
        button.GetComponent<BoxCollider>().isTrigger = true;
        // objects is indexed rather than replaced, so FloorButton must already hold an array of at
        // least one element.
        button.objects[0] = new FloorButton.MovebleObject { obj = pile.transform, axisX = true, distantion = 1, speed = 2, waiting = 1 };
        button.rot = new[] { new FloorButton.RotatableObkects { obj = spike.transform, angle = 90, speed = 180 } };
        button.lasers = new[] { laser.GetComponent<Laser>() };
        GameObject mover = Block("Mover", "Obstacle", At(2, 6.5f), Vector3.one, typeof(LocalMovement));
        mover.layer = 8;
        mover.GetComponent<LocalMovement>().ToPosition = At(3.5f, 6.5f);
        mover.GetComponent<LocalMovement>().smooth = true;
        Block("Spinner", "Untagged", At(-2, 6.5f), Vector3.one, typeof(Rotate)).GetComponent<Rotate>().speed = 90;
        // The box is on layer 8, so it blocks the view, and its nav-mesh obstacle starts disabled.
        // A drag of 5 slows it quickly once pushed.
        GameObject box = Block("Box", "Box", At(-2, -1), Vector3.one, typeof(Rigidbody), typeof(NavMeshObstacle), typeof(RigidBox));
        box.layer = 8;
        box.GetComponent<NavMeshObstacle>().enabled = false;
        box.GetComponent<Rigidbody>().drag = 5;
        EquipShield(Make("LightShield", null, At(-2, -4)));
        Fade();
        // Ordinary levels end here; only the tutorial adds the guiding path, floor text and
        // lights.
        if (!tutorial) return;

        Transform path = Make("Path", null, Vector3.zero).transform;
        // Two points lead from the ball toward the key and two from the key toward the exit. Path
        // sits at the origin, so these are world positions.
        Transform[] toKey = { Make("ToKey1", path, At(0, -1.5f)).transform, Make("ToKey2", path, At(0, -0.5f)).transform };
        Transform[] toExit = { Make("ToExit1", path, At(0, 1.5f)).transform, Make("ToExit2", path, At(0, 3.2f)).transform };
        GameObject text = Make("FloorText", null, At(0, 2), typeof(TextMesh), typeof(Renderer), typeof(Instructions));
        text.GetComponent<TextMesh>().text = "KEY";
        GameObject light = Make("TutorialLight", null, At(0, -2.5f), typeof(TutorialPath));
        light.AddComponent<SphereCollider>().isTrigger = true;
        TutorialPath tp = light.GetComponent<TutorialPath>();
        tp.p = Emitter("Glow", light.transform, Vector3.zero, 0);
        tp.p1 = Emitter("Halo", light.transform, Vector3.zero, 0);
        tp.toKey = toKey;
        tp.toExit = toExit;
        tp.c = door;
        tp.FloorInstruction = text.GetComponent<TextMesh>();
        // The second light starts at the first exit point, (0, 0, 1.5).
        TutorialPath1 tp1 = Make("TutorialLight1", null, toExit[0].position, typeof(TutorialPath1)).GetComponent<TutorialPath1>();
        tp1.p = Emitter("Glow", tp1.transform, Vector3.zero, 0);
        tp1.p1 = Emitter("Halo", tp1.transform, Vector3.zero, 0);
        tp1.toExit = toExit;
        tp1.c = door;
    }

    static void BuildInfinity()
    {
        MainCamera(typeof(BloomOptimized), typeof(Antialiasing));
        GameManager gm = Manager(TutorialZone.Level.ChangeDifficulty);
        Player p = Ball(Vector3.zero, false);
        // In Infinity the view starts in eco mode with a coarser mesh resolution of 0.5 instead of
        // 0.2.
        p.GetComponent<FieldOfView>().StartWihEco = true;
        p.GetComponent<FieldOfView>().meshResolution = 0.5f;
        InfinitySpawner s = Make("InfinitySpawner", null, Vector3.zero, typeof(InfinitySpawner)).GetComponent<InfinitySpawner>();
        s.tt = p.transform;
        s.LName = gm.LevelName;
        s.Enemy = enemyPrefab;
        s.LightShieldP = shieldPrefab;
        for (int i = 0; i < 4; i++)
        {
            // i picks a quadrant: 0 gives (-1, -1), 1 gives (1, -1), 2 gives (-1, 1) and 3 gives
            // (1, 1). Shield points land at (±2.5, ±2.5) and enemy points at (±6, ±3). Both arrays
            // are indexed, so each needs at least four slots.
            float x = i % 2 == 0 ? -1 : 1, z = i < 2 ? -1 : 1;
            s.LSPosition[i] = Make("ShieldPoint" + i, s.transform, At(2.5f * x, 2.5f * z)).transform;
            s.EPosition[i] = Make("EnemyPoint" + i, s.transform, At(6 * x, 3 * z)).transform;
        }
        Block("Obstacle", "Obstacle", At(-3, 0), new Vector3(1, 2, 3)).layer = 8;
        Fade();
    }
}
