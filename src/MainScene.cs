/*
 * Builds the game's whole object tree in code when the game loads, then lets it wake in one step.
 * Load makes an inactive root and puts the managers, two cameras, the main canvas with its layers
 * and every panel under it. Prefab templates go under an inactive holder, and each panel's fields
 * and cross-links are set before the root is activated, so every Awake and Start sees a fully
 * wired tree. The private builders share one piece of state, s_Prefabs, which Load sets before it
 * calls any of them. The builders all go through the same few helpers (NewRect, NewImage, NewText,
 * NewRounded, NewButton, AddAnimator). TileLayout and RowLayout, below the class, reposition their
 * children every frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's start. In Unity the Main scene held the managers, the camera and the canvas with every
/// panel; scene files are not kept here, so this builds the same objects with the real classes when
/// the game loads: all of it under one inactive root, every field wired, then the root is activated,
/// so nothing wakes before it is wired. Panels that start hidden are created inactive; prefabs are
/// kept under an inactive holder. Art is blank: plain colours, no sprites.
/// Positions are in canvas units, the canvas being the 720 x 1280 screen with (0, 0) at its centre.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Canvas size in units. Half of it gives the camera's orthographic size and the canvas centre:
    /// 360 across and 640 up.
    /// </summary>
    private static readonly Vector2 SCREEN = new Vector2(720.0f, 1280.0f);
    /// <summary>
    /// Square size shared by the round buttons and the menu icon's background.
    /// </summary>
    private static readonly Vector2 BUTTON = new Vector2(110.0f, 110.0f);
    /// <summary>
    /// Size of the buttons that carry a longer label; two of them at x -150 and 150 leave 40 units
    /// between them.
    /// </summary>
    private static readonly Vector2 WIDE_BUTTON = new Vector2(260.0f, 110.0f);
    /// <summary>
    /// Size used for single-line texts across the panels.
    /// </summary>
    private static readonly Vector2 LINE = new Vector2(600.0f, 60.0f);

    /// <summary>
    /// Holder for the prefab templates. Load sets it before any builder runs, and every prefab
    /// builder parents to it, so none of them may be called before Load.
    /// </summary>
    private static Transform s_Prefabs;

    /// <summary>
    /// The attribute has the engine call Load on its own when the game loads; nothing in code calls
    /// it.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void Load()
    {
        // Created first so that every object below is built as its child.
        GameObject root = new GameObject("MainScene");
        // While the root is inactive, adding components wakes nothing; Awake and OnEnable wait
        // until the root is activated at the end of Load.
        root.SetActive(false);

        // Parented under the root so it goes with the tree; it is made inactive as well, so the
        // templates under it stay asleep even after the root is activated.
        s_Prefabs = new GameObject("Prefabs").transform;
        s_Prefabs.SetParent(root.transform, false);
        s_Prefabs.gameObject.SetActive(false);

        // The canvas layers the managers point at exist first; the canvas moves after the managers
        // below, so its components wake after them (activation wakes in hierarchy order).
        RectTransform canvas = NewRect("Canvas", root.transform, Vector2.zero, SCREEN);
        // Putting the canvas centre at world (360, 640) puts its bottom-left corner at the world
        // origin; the main camera below looks at the same point.
        canvas.position = new Vector3(SCREEN.x * 0.5f, SCREEN.y * 0.5f, 0.0f);
        // Sibling order is draw order: background first, then bubbles, then shadows, then every
        // panel built later on top of them.
        RectTransform background = NewRect("Background", canvas, Vector2.zero, SCREEN);
        RectTransform bubbles = NewRect("Bubbles", canvas, Vector2.zero, SCREEN);
        RectTransform shadows = NewRect("Shadows", canvas, Vector2.zero, SCREEN);

        // Managers
        GameInfo gameInfo = NewObject<GameInfo>("GameInfo", root.transform);
        // Each resource is read as JSON over GameInfo, so a field the resource names replaces
        // GameInfo's public field of that name, and a field it leaves out keeps its default. Skins
        // has to be filled before activation, because GameInfo.Start indexes it with the saved
        // skin.
        FillFromResource(gameInfo, "Skins");
        FillFromResource(gameInfo, "Missions");
        FillFromResource(gameInfo, "TrainingPuzzles");
        // A missing resource makes Resources.Load return null, and FillFromResource then fails on
        // reading its text; each of these four must exist.
        FillFromResource(gameInfo, "RandomPuzzleSettings");

        // These managers set their Instance in Awake. All Awakes run on activation before any
        // Start, so GameInfo.Start finds SkinManager and LocalizationManager already there.
        NewObject<SkinManager>("SkinManager", root.transform);
        NewObject<LocalizationManager>("LocalizationManager", root.transform);
        // The music is a silent 60-second clip; see Clip.
        NewObject<MusicManager>("MusicManager", root.transform).Music = Clip("Music", 60.0f);
        BuildSoundManager(NewObject<SoundManager>("SoundManager", root.transform));
        NewObject<UpdateManager>("UpdateManager", root.transform);

        // Orthographic with a size of half the height, so the view spans the canvas's 1280 units
        // top to bottom.
        Camera camera = NewObject<Camera>("MainCamera", root.transform);
        camera.orthographic = true;
        camera.orthographicSize = SCREEN.y * 0.5f;
        // Centred on the canvas at (360, 640); z -10 keeps the camera in front of the content at z
        // 0.
        camera.transform.position = new Vector3(SCREEN.x * 0.5f, SCREEN.y * 0.5f, -10.0f);
        camera.gameObject.AddComponent<CameraManager>();

        // GameData holds the shared prefabs and the easing curve, filled by BuildGameData.
        BuildGameData(NewObject<GameData>("GameData", root.transform));

        // The bubble manager sits on the bubbles layer, so the bubbles draw above the background
        // and below the shadows. Its corners are measured from this layer's bottom-left; see
        // GetMinMaxCorners.
        BubbleManager bubbleManager = bubbles.gameObject.AddComponent<BubbleManager>();
        bubbleManager.ShadowMaterial = new Material(Shader.Find("UI/Default"));
        bubbleManager.CanvasTransform = canvas;
        // A single category of 12 bubbles, each 30 units across.
        bubbleManager.BubbleCategories = new BubbleCategory[] { BubbleCategory("Bubble", 12, 30.0f) };

        // Kept for the remove-ads panel, whose confirm button calls it.
        IAPManager iapManager = NewObject<IAPManager>("IAPManager", root.transform);
        canvas.SetAsLastSibling();

        // The canvas
        Canvas mainCanvas = canvas.gameObject.AddComponent<Canvas>();
        // Overlay mode draws this canvas straight to the screen with no camera.
        mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // The CanvasManager gets its layer fields here and its panel fields once the panels are
        // built, before activation.
        CanvasManager canvasManager = canvas.gameObject.AddComponent<CanvasManager>();
        canvasManager.CanvasTransform = canvas;
        canvasManager.BackgroundTransform = background;
        canvasManager.BubblesTransform = bubbles;
        canvasManager.ShadowsLayer = shadows;
        canvasManager.ShadowsCanvasGroup = shadows.gameObject.AddComponent<CanvasGroup>();
        // The background starts in a fixed blue-grey; SkinColor.BackgroundTop ties it to the skin
        // once a skin is applied.
        SkinnedImage backgroundImage = background.gameObject.AddComponent<SkinnedImage>();
        backgroundImage.SkinColor = SkinColor.BackgroundTop;
        backgroundImage.color = new Color(0.16f, 0.2f, 0.3f);
        // It takes no pointer, so presses go through to whatever is on top of it.
        backgroundImage.raycastTarget = false;

        // The share snapshot renders on its own canvas through its own camera.
        Camera shareCamera = NewObject<Camera>("ShareCamera", root.transform);
        // Same projection and centre as the main camera, so the snapshot lines up with the screen
        // layout.
        shareCamera.orthographic = true;
        shareCamera.orthographicSize = SCREEN.y * 0.5f;
        shareCamera.transform.position = camera.transform.position;
        // Disabled, so it draws nothing on its own; each ShareButton receives it as RefCamera.
        shareCamera.enabled = false;
        // The share canvas is a sibling of the main canvas rather than a child, so nothing on the
        // overlay canvas draws into it.
        RectTransform shareCanvasTransform = NewRect("ShareCanvas", root.transform, Vector2.zero, SCREEN);
        shareCanvasTransform.position = canvas.position;
        Canvas shareCanvas = shareCanvasTransform.gameObject.AddComponent<Canvas>();
        // In camera mode this canvas is drawn only through shareCamera.
        shareCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        shareCanvas.worldCamera = shareCamera;
        SharePanel sharePanel = BuildSharePanel(shareCanvasTransform);

        // The game panel is built first because most of the other builders take it. Panels are
        // added to the canvas in this order, so each one draws above the ones before it, and the
        // startup panel, built last, covers them all.
        GamePanel gamePanel = BuildGamePanel(canvas);
        MenuPanel menuPanel = BuildMenuPanel(canvas, gamePanel);
        HintPanel hintPanel = BuildHintPanel(canvas, gamePanel);
        EndGamePanel endGamePanel = BuildEndGamePanel(canvas, gamePanel);
        // Built after the end panel, so it draws over it.
        endGamePanel.SkinUnlockPanel = BuildSkinUnlockPanel(canvas, gamePanel);
        endGamePanel.RatePanel = BuildRatePanel(canvas);
        // The rate panel's builder takes only the canvas, so its game panel link is set here.
        endGamePanel.RatePanel.GamePanel = gamePanel;
        CreditsPanel creditsPanel = BuildCreditsPanel(canvas);
        NoAdsPanel noAdsPanel = BuildNoAdsPanel(canvas, iapManager);
        StartupSequencePanel startupSequencePanel = BuildStartupSequencePanel(canvas, gamePanel);

        // What the panels reach in one another
        gamePanel.MenuButton.MenuPanel = menuPanel;
        // These links are set after every panel exists, since the panels point at one another in
        // both directions.
        gamePanel.HintButton.HintPanel = hintPanel;
        hintPanel.MenuButton = gamePanel.MenuButton;
        menuPanel.MenuButton = gamePanel.MenuButton;
        menuPanel.PreviousLevelButton.UndoButton = gamePanel.UndoButton;
        menuPanel.NextLevelButton.UndoButton = gamePanel.UndoButton;
        // The menu panel was built inactive; the true argument makes the search include inactive
        // children, and without it nothing would be found.
        MainMenuPanel mainMenuPanel = menuPanel.GetComponentInChildren<MainMenuPanel>(true);
        mainMenuPanel.MenuButton = gamePanel.MenuButton;
        mainMenuPanel.GetComponentInChildren<CreditsButton>(true).CreditsPanel = creditsPanel;
        mainMenuPanel.GetComponentInChildren<NoAdsButton>(true).NoAdsPanel = noAdsPanel;
        // Every ShareButton under the end panel, inactive ones included, gets the share canvas,
        // its camera and its panel.
        foreach (ShareButton shareButton in endGamePanel.GetComponentsInChildren<ShareButton>(true))
        {
            shareButton.SharePanel = sharePanel;
            shareButton.RefCamera = shareCamera;
            shareButton.Canvas = shareCanvas;
            shareButton.GamePanel = gamePanel;
        }

        // The CanvasManager holds the startup panel as a GameObject, not as its component.
        canvasManager.StartupSequencePanel = startupSequencePanel.gameObject;
        canvasManager.GamePanel = gamePanel;
        canvasManager.MenuPanel = menuPanel;
        canvasManager.EndGamePanel = endGamePanel;
        canvasManager.SkinPanel = menuPanel.GetComponentInChildren<SkinPanel>(true);
        canvasManager.HintPanel = hintPanel;

        // Activation wakes every object that is active in itself, in hierarchy order; the panels
        // built inactive and the prefab templates stay asleep until they are shown or copied.
        root.SetActive(true);
    }

    //
    // Managers
    //

    private static void FillFromResource(object target, string resourceName)
    {
        // Overwrites only the fields the JSON names; target is the GameInfo here.
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>(resourceName).text, target);
    }

    /// <summary>
    /// A silent placeholder clip of the given length.
    /// </summary>
    private static AudioClip Clip(string name, float seconds)
    {
        // 8000 samples per second on one channel: 60 seconds gives 480000 samples, the default 0.2
        // seconds gives 1600.
        const int FREQUENCY = 8000;
        // Created with no sample data and not streamed; it plays silence for its length.
        return AudioClip.Create(name, (int)(seconds * FREQUENCY), 1, FREQUENCY, false);
    }

    /// <summary>
    /// Defaults to 0.2 seconds, the length of most of the short effects below.
    /// </summary>
    private static SoundSettings Sound(string name, float seconds = 0.2f)
    {
        return new SoundSettings { AudioClip = Clip(name, seconds) };
    }

    private static void BuildSoundManager(SoundManager soundManager)
    {
        // Each SoundManager field gets its own silent clip named after the field. The longer ones
        // last 0.5 or 1 second.
        soundManager.GameStart = Sound("GameStart", 1.0f);
        soundManager.ButtonDown = Sound("ButtonDown");
        soundManager.ButtonUp = Sound("ButtonUp");
        soundManager.PlayButtonDown = Sound("PlayButtonDown");
        soundManager.PlayButtonUp = Sound("PlayButtonUp");
        soundManager.TokenInteract = Sound("TokenInteract");
        soundManager.TokenDrop = Sound("TokenDrop");
        soundManager.TokenRotate1 = Sound("TokenRotate1");
        soundManager.TokenRotate2 = Sound("TokenRotate2");
        // Line clears have three variants, held in one array.
        soundManager.LineCleared = new SoundSettings[] { Sound("LineCleared1"), Sound("LineCleared2"), Sound("LineCleared3") };
        soundManager.LineClearedEnd = Sound("LineClearedEnd");
        soundManager.TileSnap = Sound("TileSnap");
        soundManager.CannotDrop = Sound("CannotDrop");
        soundManager.HintDrop = Sound("HintDrop");
        soundManager.HintTurn = Sound("HintTurn");
        soundManager.HintUndo = Sound("HintUndo");
        soundManager.BoardConstruct = Sound("BoardConstruct", 0.5f);
        soundManager.BoardDeconstruct = Sound("BoardDeconstruct", 0.5f);
        soundManager.BoardSwitch = Sound("BoardSwitch", 0.5f);
        soundManager.RewardElement = Sound("RewardElement");
        soundManager.FacebookTwitter = Sound("FacebookTwitter");
        soundManager.PlayButton = Sound("PlayButton");
        soundManager.EndGamePanelOpen = Sound("EndGamePanelOpen");
        soundManager.EndGamePanelClose = Sound("EndGamePanelClose");
        soundManager.PuzzleComplete = Sound("PuzzleComplete");
        soundManager.UndoClearLine = Sound("UndoClearLine");
        soundManager.UndoMove = Sound("UndoMove");
        soundManager.UndoDrop = Sound("UndoDrop");
        soundManager.LogoAnimation = Sound("LogoAnimation", 0.5f);
        soundManager.PayCredits = Sound("PayCredits");
        soundManager.UnlockAnimation = Sound("UnlockAnimation", 1.0f);
        soundManager.Credits = Sound("Credits", 1.0f);
    }

    private static void BuildGameData(GameData gameData)
    {
        // Two rune templates: index 0 is horizontal at 90 by 33, index 1 is vertical at 33 by 90.
        gameData.RuneSharedData = new RuneSharedData
        {
            RunePrefab = new GameObject[] { RunePrefab("RuneH", new Vector2(90.0f, 33.0f)), RunePrefab("RuneV", new Vector2(33.0f, 90.0f)) },
            RuneDropShadowPrefab = RuneDropShadowPrefab(),
            RuneLongShadowPrefab = RuneLongShadowPrefab("RuneLongShadow", ShadowType.Rune),
            RuneTileShadowPrefab = RuneLongShadowPrefab("RuneTileShadow", ShadowType.RuneTile),
        };
        gameData.TileSharedData = new TileSharedData { TilePrefab = TilePrefab() };
        gameData.ConnectorPrefab = ConnectorPrefab();
        gameData.DragFXPrefab = DragFXPrefab();
        // Eases from 0 to 1 over one unit of time, slow at both ends.
        gameData.SmoothCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
    }

    private static BubbleCategory BubbleCategory(string prefabName, int numBubbles, float size)
    {
        // The template is white at 15% alpha and parked at y -2000, far below the 1280-unit
        // screen. It goes under the prefab holder, so it never shows itself.
        SkinnedImage bubble = NewImage<SkinnedImage>(prefabName, s_Prefabs, new Vector2(0.0f, -2000.0f), new Vector2(size, size), new Color(1.0f, 1.0f, 1.0f, 0.15f));
        bubble.SkinColor = SkinColor.Bubble;
        // The speed, amplitude and sine-speed fields each take a pair of values; acceleration is
        // zero.
        return new BubbleCategory
        {
            Prefab = bubble.gameObject,
            SinAmplitude = new Vector2(5.0f, 20.0f),
            SinSpeed = new Vector2(0.5f, 1.5f),
            UpwardSpeed = new Vector2(20.0f, 60.0f),
            Acceleration = 0.0f,
            NumBubbles = numBubbles,
        };
    }

    //
    // Prefabs
    //

    private static GameObject RunePrefab(string name, Vector2 size)
    {
        RoundedCornersRect rect = NewRounded(name, s_Prefabs, Vector2.zero, size, SkinColor.None, Color.white);
        rect.GlobalRoundedness = 0.3f;
        // The Rune draws through the rounded rect it is given here.
        rect.gameObject.AddComponent<Rune>().RoundedRect = rect;
        return rect.gameObject;
    }

    private static GameObject RuneDropShadowPrefab()
    {
        // A black drop shadow at 30% alpha, with a vertical rune's size, 33 by 90.
        Image image = NewImage<Image>("RuneDropShadow", s_Prefabs, Vector2.zero, new Vector2(33.0f, 90.0f), new Color(0.0f, 0.0f, 0.0f, 0.3f));
        RuneShadow shadow = image.gameObject.AddComponent<RuneShadow>();
        shadow.ShadowImage = image;
        // The CanvasGroup lets RuneShadow fade the shadow as a whole.
        shadow.CanvasGroup = image.gameObject.AddComponent<CanvasGroup>();
        return image.gameObject;
    }

    private static GameObject RuneLongShadowPrefab(string name, ShadowType shadowType)
    {
        // The long shadow starts with zero size and in translucent black; SkinColor.ShadowTop
        // makes it follow the skin.
        SkinnedImage image = NewImage<SkinnedImage>(name, s_Prefabs, Vector2.zero, Vector2.zero, new Color(0.0f, 0.0f, 0.0f, 0.2f));
        image.SkinColor = SkinColor.ShadowTop;
        RuneLongShadow shadow = image.gameObject.AddComponent<RuneLongShadow>();
        shadow.ShadowType = shadowType;
        return shadow.gameObject;
    }

    /// <summary>
    /// A tile: its rounded rect takes the pointer; its long shadow moves to the shadows layer. The
    /// first clip is the idle default state; the others are played by Tile and call it back.
    /// </summary>
    private static GameObject TilePrefab()
    {
        // A 100-unit square in grey, the step between tile places that TileLayout uses.
        RoundedCornersRect rect = NewRounded("Tile", s_Prefabs, Vector2.zero, new Vector2(100.0f, 100.0f), SkinColor.None, Color.gray);
        rect.raycastTarget = true;
        // The graphic starts disabled, so the tile draws nothing until something enables it.
        rect.enabled = false;
        Tile tile = rect.gameObject.AddComponent<Tile>();
        tile.TileCanvasGroup = rect.gameObject.AddComponent<CanvasGroup>();
        tile.RoundedRect = rect;
        // The shadow is a child of the tile and is shaped by the tile's own rounded rect.
        tile.LongShadow = NewLongShadow("TileShadow", rect.transform, rect.rectTransform, rect, ShadowType.Tile);
        // Events fire inside each clip. Construct updates the image at 0.02 s and shows the runes
        // at 0.1 s. Deconstruct hides the runes at 0.02 s, before the image changes at 0.3 s.
        // Switch hides the runes at 0.02 s, changes the image at 0.25 s and shows the runes again
        // at 0.3 s, so the image changes while the runes are hidden.
        tile.Animator = AddAnimator(tile,
            new AnimationClip("TileIdle", 0.05f),
            new AnimationClip("TileConstruct", 0.4f, At(0.02f, "UpdateImage"), At(0.1f, "OnShowRunes")),
            new AnimationClip("TileDeconstruct", 0.4f, At(0.02f, "OnHideRunes"), At(0.3f, "UpdateImage")),
            new AnimationClip("TileSwitch", 0.5f, At(0.02f, "OnHideRunes"), At(0.25f, "UpdateImage"), At(0.3f, "OnShowRunes")));
        return rect.gameObject;
    }

    private static GameObject ConnectorPrefab()
    {
        // A 33-unit square, the thickness of a rune.
        RoundedCornersRect rect = NewRounded("Connector", s_Prefabs, Vector2.zero, new Vector2(33.0f, 33.0f), SkinColor.None, Color.white);
        rect.gameObject.AddComponent<Connector>().RoundedRect = rect;
        return rect.gameObject;
    }

    private static GameObject DragFXPrefab()
    {
        // A 100-unit square, matching a tile.
        RectTransform fx = NewRect("DragFX", s_Prefabs, Vector2.zero, new Vector2(100.0f, 100.0f));
        DragFX dragFX = fx.gameObject.AddComponent<DragFX>();
        dragFX.Corners = new SkinnedImage[4];
        for (int i = 0; i < 4; ++i)
        {
            // Bit 0 of i picks the x side and bit 1 the y side: i 0 is (-60, -60), 1 is (60, -60),
            // 2 is (-60, 60) and 3 is (60, 60). Each corner sits 10 units outside the edges of the
            // 100-unit square.
            Vector2 corner = new Vector2((i & 1) == 0 ? -60.0f : 60.0f, (i & 2) == 0 ? -60.0f : 60.0f);
            dragFX.Corners[i] = NewImage<SkinnedImage>("DragFXCorner" + i, fx, corner, new Vector2(24.0f, 24.0f), Color.white);
        }
        return fx.gameObject;
    }

    private static GameObject LineClearFXPrefab()
    {
        // 290 by 60: a rounded bar with full roundedness.
        RectTransform fx = NewRect("LineClearFX", s_Prefabs, Vector2.zero, new Vector2(290.0f, 60.0f));
        LineClearFX lineClearFX = fx.gameObject.AddComponent<LineClearFX>();
        lineClearFX.RoundedRect = NewRounded("LineClearRect", fx, Vector2.zero, new Vector2(290.0f, 60.0f), SkinColor.None, Color.white);
        lineClearFX.RoundedRect.GlobalRoundedness = 1.0f;
        // The rect stretches over the effect, so that LateUpdate sizes it by Scale.
        lineClearFX.RoundedRect.rectTransform.anchorMin = Vector2.zero;
        // With anchors at 0 and 1 the bar's size follows the effect's rect and no longer uses its
        // own sizeDelta.
        lineClearFX.RoundedRect.rectTransform.anchorMax = Vector2.one;
        // Highlight takes Scale from 0 to 1, Clear from 1 to 0 and Undo from 0 to 1, each over 0.3
        // s. Each event fires at 0.28 s, 0.02 s before its clip ends.
        AddAnimator(lineClearFX,
            CurveClip(new AnimationClip("Highlight", 0.3f, At(0.28f, "OnHighlightEnd")), typeof(LineClearFX), "Scale", 0.0f, 1.0f),
            CurveClip(new AnimationClip("Clear", 0.3f, At(0.28f, "OnAnimationEnd")), typeof(LineClearFX), "Scale", 1.0f, 0.0f),
            CurveClip(new AnimationClip("Undo", 0.3f, At(0.28f, "OnAnimationEnd")), typeof(LineClearFX), "Scale", 0.0f, 1.0f));
        return fx.gameObject;
    }

    /// <summary>
    /// A clip that takes a field of the animated component from one value to another; a Vector2
    /// field's x and y both follow.
    /// </summary>
    private static AnimationClip CurveClip(AnimationClip clip, System.Type type, string field, float from, float to)
    {
        // A straight line from `from` at time 0 to `to` at the clip's length; for the 0.3 s
        // MenuIcon clips, AnimationTime reaches 1 at 0.3 s.
        AnimationCurve curve = AnimationCurve.Linear(0.0f, from, clip.length, to);
        // GetField finds only a public field. A name that is not one gives null, and reading
        // FieldType then fails.
        if (type.GetField(field).FieldType == typeof(Vector2))
        {
            // Both components get the same curve, so a Vector2 Scale grows evenly, for example
            // from (0, 0) to (1, 1).
            clip.SetCurve("", type, field + ".x", curve);
            clip.SetCurve("", type, field + ".y", curve);
        }
        else
        {
            // Any other field is bound by its own name as a single value.
            clip.SetCurve("", type, field, curve);
        }
        return clip;
    }

    /// <summary>
    /// The move hint: an arrow from its pivot, as long as the board makes it.
    /// </summary>
    private static GameObject HintMovePrefab()
    {
        // A thin 100 by 10 bar.
        RectTransform fx = NewRect("HintMove", s_Prefabs, Vector2.zero, new Vector2(100.0f, 10.0f));
        // With the pivot on the left edge, the arrow grows and turns from its start point rather
        // than from its middle.
        fx.pivot = new Vector2(0.0f, 0.5f);
        // The image is on the effect itself, so it takes the length the board gives it.
        SkinnedImage image = fx.gameObject.AddComponent<SkinnedImage>();
        // Covered by the rule in NewImage, the arrow itself takes no pointer.
        image.raycastTarget = false;
        image.SkinColor = SkinColor.Hint;
        return NewHintFX(fx, HintType.Move, new SkinnedImage[] { image });
    }

    /// <summary>
    /// The turn and undo hints: a frame around the token or the undo button.
    /// </summary>
    private static GameObject HintFramePrefab(string name, HintType type, float size)
    {
        // The frame is a square of the given side: 170 for the rotate hint and 130 for the undo
        // hint.
        RectTransform fx = NewRect(name, s_Prefabs, Vector2.zero, new Vector2(size, size));
        SkinnedImage[] sides = new SkinnedImage[4];
        for (int i = 0; i < 4; ++i)
        {
            // Sides 0 and 1 are horizontal bars at y -size/2 and +size/2; sides 2 and 3 are
            // vertical bars at x -size/2 and +size/2. For size 170 they sit 85 units from the
            // centre, each 8 units thick.
            bool vertical = i >= 2;
            float offset = (i % 2 == 0 ? -0.5f : 0.5f) * size;
            sides[i] = NewImage<SkinnedImage>(name + "Side" + i, fx, vertical ? new Vector2(offset, 0.0f) : new Vector2(0.0f, offset),
                vertical ? new Vector2(8.0f, size) : new Vector2(size, 8.0f), Color.white);
            sides[i].SkinColor = SkinColor.Hint;
        }
        return NewHintFX(fx, type, sides);
    }

    private static GameObject NewHintFX(RectTransform fx, HintType type, SkinnedImage[] images)
    {
        HintFX hintFX = fx.gameObject.AddComponent<HintFX>();
        hintFX.Type = type;
        hintFX.Images = images;
        // One clip, named after the effect, lasts 1 second; its sound event fires at 0.1 s.
        AddAnimator(hintFX, new AnimationClip(fx.name, 1.0f, At(0.1f, "OnPlaySound")));
        return fx.gameObject;
    }

    //
    // Game panel
    //

    private static GamePanel BuildGamePanel(RectTransform canvas)
    {
        // Built inactive, so the game panel wakes only when something shows it.
        RectTransform panel = NewRect("GamePanel", canvas, Vector2.zero, SCREEN, false);
        GamePanel gamePanel = panel.gameObject.AddComponent<GamePanel>();

        // GamePanel.Update keeps the undo button first, behind the rest, unless the darkener shows.
        gamePanel.UndoButton = NewButton<UndoButton>("UndoButton", panel, new Vector2(-260.0f, -560.0f), BUTTON, "%Undo");
        // The undo button and the game panel point at each other.
        gamePanel.UndoButton.GamePanel = gamePanel;

        // The board comes after the undo button and before the tokens, so the tokens draw above
        // the board.
        gamePanel.Board = BuildBoard(panel);

        // Exactly three tokens; every array and loop below assumes that count.
        gamePanel.PuzzleModeTokens = new Token[3];
        // The active token sits where the move hint starts from: tile (1, -1.5) of the zoomed-in board.
        Vector2[] tokenPositions = { new Vector2(0.0f, -342.5f), new Vector2(170.0f, -342.5f), new Vector2(250.0f, -342.5f) };
        for (int i = 0; i < 3; ++i)
        {
            // The token's image is fully transparent but takes the pointer (next line), so it can
            // be pressed while drawing nothing of its own.
            Image image = NewImage<Image>("Token" + i, panel, tokenPositions[i], new Vector2(100.0f, 100.0f), Color.clear);
            image.raycastTarget = true;
            Token token = image.gameObject.AddComponent<Token>();
            token.CanvasGroup = image.gameObject.AddComponent<CanvasGroup>();
            gamePanel.PuzzleModeTokens[i] = token;
        }

        // The info block starts inactive at y 480, near the top of the screen.
        RectTransform info = NewRect("PuzzleInfoPanel", panel, new Vector2(0.0f, 480.0f), new Vector2(400.0f, 200.0f), false);
        // Two clips, a 1.5 s one and a 1.0 s one; the first is the animator's starting state.
        gamePanel.PuzzleInfoAnimator = AddAnimator(info,
            new AnimationClip("PuzzleInfoPanelFirst", 1.5f),
            new AnimationClip("PuzzleInfoPanel", 1.0f));
        // Number and timer texts are plain Text, so they are shown as set; the mission texts are
        // LocalizedText and may hold '%' keys.
        gamePanel.PuzzleNumberText = NewText<Text>("PuzzleNumberText", info, new Vector2(0.0f, 70.0f), LINE, "");
        gamePanel.MissionText = NewText<LocalizedText>("MissionText", info, new Vector2(0.0f, 10.0f), LINE, "");
        gamePanel.MissionLine = NewRounded("MissionLine", info, new Vector2(0.0f, -20.0f), new Vector2(300.0f, 4.0f), SkinColor.Default, Color.white);
        gamePanel.MissionInfoText = NewText<LocalizedText>("MissionInfoText", info, new Vector2(0.0f, -50.0f), LINE, "");
        gamePanel.TimerText = NewText<Text>("TimerText", panel, new Vector2(-250.0f, 380.0f), new Vector2(160.0f, 60.0f), "");
        gamePanel.ProgressionText = NewText<Text>("ProgressionText", panel, new Vector2(250.0f, 380.0f), new Vector2(160.0f, 60.0f), "");

        // The hint button sits top-left at (-280, 570), mirroring the menu button at (280, 570).
        HintButton hintButton = NewButton<HintButton>("HintButton", panel, new Vector2(-280.0f, 570.0f), BUTTON, "%Hint");
        hintButton.GamePanel = gamePanel;
        hintButton.Board = gamePanel.Board;
        // The hint button also reaches the board and the undo button, for the hints it shows.
        hintButton.UndoButton = gamePanel.UndoButton;
        gamePanel.HintButton = hintButton;
        gamePanel.MenuButton = BuildMenuButton(panel);

        // The tutorial covers the screen while open, so any tap reaches it and nothing else.
        Image tutorial = NewImage<Image>("TutorialPanel", panel, Vector2.zero, SCREEN, Color.clear, false);
        // Covered by the comment above; the tutorial's input is cut only by its own tap mark,
        // which the clips turn on and off.
        tutorial.raycastTarget = true;
        TutorialPanel tutorialPanel = tutorial.gameObject.AddComponent<TutorialPanel>();
        tutorialPanel.GamePanel = gamePanel;
        // A half-transparent strip, 240 units tall, centred at y -300 behind the text at -280; the
        // tap mark sits below them at -390.
        NewImage<Image>("TutorialBackground", tutorial.transform, new Vector2(0.0f, -300.0f), new Vector2(720.0f, 240.0f), new Color(0.0f, 0.0f, 0.0f, 0.5f));
        tutorialPanel.TutorialText = NewText<LocalizedText>("TutorialText", tutorial.transform, new Vector2(0.0f, -280.0f), new Vector2(660.0f, 160.0f), "");
        tutorialPanel.TutorialTap = NewRounded("TutorialTap", tutorial.transform, new Vector2(0.0f, -390.0f), new Vector2(40.0f, 40.0f), SkinColor.ButtonContent, Color.white);
        tutorialPanel.TutorialTap.GlobalRoundedness = 1.0f;
        // The tap mark starts off. The open and switch clips turn it on at their end and the close
        // clip keeps it off.
        tutorialPanel.TutorialTap.gameObject.SetActive(false);
        // Open leaves the text transparent for its clip to fade in; a switch fades it out and in.
        // The tap mark, and with it the panel's input, is there only once a text is fully shown.
        AnimationClip open = new AnimationClip("TutorialPanelOpen", 0.3f);
        // The curve's path is the child's name, TutorialText, as given above; renaming that child
        // would leave the curve bound to nothing.
        open.SetCurve("TutorialText", typeof(Text), "m_Color.a", AnimationCurve.Linear(0.0f, 0.0f, 0.3f, 1.0f));
        // Off at first, on at 0.3 s, the end of the 0.3 s open clip.
        open.SetCurve("TutorialTap", typeof(GameObject), "m_IsActive", ShownFrom(0.3f));
        AnimationClip switchText = new AnimationClip("TutorialPanelSwitch", 0.4f, At(0.2f, "OnSwitchText"));
        // Alpha falls from 1 to 0 by 0.2 s and rises back by 0.4 s; OnSwitchText fires at 0.2 s,
        // when the text cannot be seen.
        switchText.SetCurve("TutorialText", typeof(Text), "m_Color.a", new AnimationCurve(new Keyframe(0.0f, 1.0f), new Keyframe(0.2f, 0.0f), new Keyframe(0.4f, 1.0f)));
        switchText.SetCurve("TutorialTap", typeof(GameObject), "m_IsActive", ShownFrom(0.4f));
        // OnAnimationEnd fires at 0.28 s of the 0.3 s close clip.
        AnimationClip close = new AnimationClip("TutorialPanelClose", 0.3f, At(0.28f, "OnAnimationEnd"));
        close.SetCurve("TutorialTap", typeof(GameObject), "m_IsActive", new AnimationCurve(new Keyframe(0.0f, 0.0f)));
        // Open is first, so it is the animator's starting state.
        tutorialPanel.Animator = AddAnimator(tutorialPanel, open, switchText, close);
        gamePanel.TutorialPanel = tutorialPanel;

        RectTransform special = NewRect("SpecialTutorialPanel", panel, new Vector2(0.0f, -300.0f), new Vector2(720.0f, 200.0f), false);
        // Its one text is fixed to the %TutorialUndo key.
        NewText<LocalizedText>("SpecialTutorialText", special, Vector2.zero, new Vector2(660.0f, 160.0f), "%TutorialUndo");
        gamePanel.SpecialTutorialPanel = special.gameObject;

        // Fully transparent black; it is the game panel's last child, so it draws over everything
        // else in the panel, and as an image built here it takes no pointer.
        gamePanel.UndoDarkener = NewImage<Image>("UndoDarkener", panel, Vector2.zero, SCREEN, new Color(0.0f, 0.0f, 0.0f, 0.0f));
        return gamePanel;
    }

    private static Board BuildBoard(RectTransform panel)
    {
        // The board is 300 by 300 at y 35, scaled by 1.51, so it covers about 453 canvas units.
        RectTransform rect = NewRect("Board", panel, new Vector2(0.0f, 35.0f), new Vector2(300.0f, 300.0f));
        rect.localScale = new Vector3(1.51f, 1.51f, 1.0f);
        Board board = rect.gameObject.AddComponent<Board>();
        // The layers are zero-size children stacked in draw order: tile shadows, tiles,
        // connectors, runes, drag shadow, dragged pieces, then hints on top.
        board.TileShadowsLayer = NewRect("TileShadowsLayer", rect, Vector2.zero, Vector2.zero);
        board.TilesLayer = NewRect("TilesLayer", rect, Vector2.zero, Vector2.zero);
        // TileLayout places and names the tiles of this layer every frame.
        board.TilesLayer.gameObject.AddComponent<TileLayout>();
        board.ConnectorsLayer = NewRect("ConnectorsLayer", rect, Vector2.zero, Vector2.zero);
        board.RunesLayer = NewRect("RunesLayer", rect, Vector2.zero, Vector2.zero);
        board.DragShadowLayer = NewRect("DragShadowLayer", rect, Vector2.zero, Vector2.zero);
        board.DragLayer = NewRect("DragLayer", rect, Vector2.zero, Vector2.zero);
        board.HintsLayer = NewRect("HintsLayer", rect, Vector2.zero, Vector2.zero);
        board.LineClearFXPrefab = LineClearFXPrefab();
        board.HintMovePrefab = HintMovePrefab();
        // The rotate frame is 170 across and the undo frame 130; see HintFramePrefab.
        board.HintRotatePrefab = HintFramePrefab("HintRotate", HintType.Rotate, 170.0f);
        board.HintUndoPrefab = HintFramePrefab("HintUndo", HintType.Undo, 130.0f);
        return board;
    }

    /// <summary>
    /// The menu button; its icon moves into whichever panel it closes, and back.
    /// </summary>
    private static MenuButton BuildMenuButton(RectTransform panel)
    {
        // No label: the icon built below is its content.
        MenuButton menuButton = NewButton<MenuButton>("MenuButton", panel, new Vector2(280.0f, 570.0f), BUTTON, null);
        RectTransform iconBackground = NewRect("MenuIconBackground", menuButton.transform, Vector2.zero, BUTTON);
        // A 60-unit icon inside a background the size of the button.
        RectTransform iconTransform = NewRect("MenuIcon", iconBackground, Vector2.zero, new Vector2(60.0f, 60.0f));
        MenuIcon icon = iconTransform.gameObject.AddComponent<MenuIcon>();
        icon.BackgroundTransform = iconBackground;
        icon.IngameColor = SkinColor.ButtonContent;
        icon.MenuColor = SkinColor.MenuEmphasized;
        icon.Rects = new RoundedCornersRect[3];
        for (int i = 0; i < 3; ++i)
        {
            // Three bars 60 by 10, at y -20, 0 and 20.
            icon.Rects[i] = NewRounded("MenuIconBar" + i, iconTransform, new Vector2(0.0f, 20.0f * (i - 1)), new Vector2(60.0f, 10.0f), SkinColor.None, Color.white);
        }
        // IngameToMenu takes AnimationTime from 0 to 1 and MenuToIngame from 1 to 0, each over 0.3
        // s.
        AddAnimator(icon,
            CurveClip(new AnimationClip("IngameToMenu", 0.3f), typeof(MenuIcon), "AnimationTime", 0.0f, 1.0f),
            CurveClip(new AnimationClip("MenuToIngame", 0.3f), typeof(MenuIcon), "AnimationTime", 1.0f, 0.0f));
        menuButton.MenuIcon = icon;
        // Shaped by the RoundedCornersRect that NewButton put on the button.
        menuButton.LongShadow = NewLongShadow("MenuButtonShadow", menuButton.transform, (RectTransform)menuButton.transform, menuButton.GetComponent<RoundedCornersRect>(), ShadowType.Button);
        return menuButton;
    }

    //
    // Menu
    //

    private static MenuPanel BuildMenuPanel(RectTransform canvas, GamePanel gamePanel)
    {
        // The menu starts hidden; its CanvasGroup lets MenuPanel fade it as a whole.
        RectTransform panel = NewRect("MenuPanel", canvas, Vector2.zero, SCREEN, false);
        MenuPanel menuPanel = panel.gameObject.AddComponent<MenuPanel>();
        menuPanel.GamePanel = gamePanel;
        menuPanel.CanvasGroup = panel.gameObject.AddComponent<CanvasGroup>();
        // Open is first, so it is the starting state; close ends with OnAnimationEnd at 0.28 s of
        // 0.3 s.
        menuPanel.Animator = AddAnimator(menuPanel,
            new AnimationClip("MenuPanelOpen", 0.3f),
            new AnimationClip("MenuPanelClose", 0.3f, At(0.28f, "OnAnimationEnd")));

        // A 40% black layer behind the pages, with its own CanvasGroup so it can fade apart from
        // the pages.
        menuPanel.Darkener = NewImage<Image>("MenuDarkener", panel, Vector2.zero, SCREEN, new Color(0.0f, 0.0f, 0.0f, 0.4f));
        menuPanel.DarkenerCanvasGroup = menuPanel.Darkener.gameObject.AddComponent<CanvasGroup>();

        RectTransform menu = NewRect("Menu", panel, Vector2.zero, SCREEN);
        menuPanel.MenuTransform = menu;

        // Pages sit one screen apart, left to right: options, main, skins. As in the scene, the
        // sliding panel's origin is the screen's left edge and page n starts n screens to its right,
        // so moving the panel by minus n screens shows page n; pages off screen fade out.
        RectTransform slide = NewRect("MenuSlide", menu, new Vector2(-SCREEN.x * 0.5f, 0.0f), SCREEN);
        HorizontalSlidePanel slidePanel = slide.gameObject.AddComponent<HorizontalSlidePanel>();
        // Worked through: the slide's centre is at canvas x -360 and the pages' panel at -720 from
        // it, so at x -1080. Page n's centre is 720 × (n + 0.5) from there: page 0 at -720, page 1
        // at 0 (on screen) and page 2 at 720.
        slidePanel.SlidingPanel = NewRect("MenuPages", slide, new Vector2(-SCREEN.x, 0.0f), Vector2.zero);
        // Page 1, the main page, is the one to start on.
        slidePanel.InitialPanel = 1;
        slidePanel.FadeInactivePages = true;
        slidePanel.EnabledDotColor = SkinColor.MenuEmphasized;
        slidePanel.DisabledDotColor = SkinColor.MenuBase;
        // Dots sit near the bottom at y -620; with three active dots, RowLayout puts them at x
        // -30, 0 and 30.
        RectTransform dots = NewRect("PageDots", menu, new Vector2(0.0f, -620.0f), new Vector2(200.0f, 20.0f));
        dots.gameObject.AddComponent<RowLayout>().Spacing = 30.0f;
        slidePanel.PageIndicators = dots;
        // The dot template is a 16-unit white square under the prefab holder; the dot colours come
        // from the two SkinColor fields above.
        slidePanel.PageIndicatorPrefab = NewImage<SkinnedImage>("PageDot", s_Prefabs, Vector2.zero, new Vector2(16.0f, 16.0f), Color.white).gameObject;
        menuPanel.HorizontalSlidePanel = slidePanel;

        // Built in page order, so the order under the sliding panel matches the indices passed to
        // NewPage.
        BuildOptionsPage(slidePanel);
        BuildMainMenuPage(slidePanel, menuPanel);
        BuildSkinsPage(slidePanel);
        return menuPanel;
    }

    /// <summary>
    /// A page of the menu: one screen, see-through, taking the pointer so it can be swiped; its
    /// canvas group lets the slide panel fade it out while it is off screen.
    /// </summary>
    private static RectTransform NewPage(string name, HorizontalSlidePanel slidePanel, int index)
    {
        // Page x is 720 × (index + 0.5) from the sliding panel's origin: 360, 1080 and 1800 for
        // pages 0, 1 and 2.
        Image page = NewImage<Image>(name, slidePanel.SlidingPanel, new Vector2(SCREEN.x * (index + 0.5f), 0.0f), SCREEN, Color.clear);
        page.raycastTarget = true;
        page.gameObject.AddComponent<CanvasGroup>();
        return page.rectTransform;
    }

    private static HorizontalSlideGotoButton NewGotoButton(string name, RectTransform parent, Vector2 position, HorizontalSlidePanel slidePanel, int pageIndex, string label)
    {
        // Made with NewRounded rather than NewButton, so this button has no Animator.
        RoundedCornersRect rect = NewRounded(name, parent, position, BUTTON, SkinColor.Button, Color.white);
        rect.raycastTarget = true;
        NewText<LocalizedText>(name + "Label", rect.transform, Vector2.zero, BUTTON, label);
        HorizontalSlideGotoButton button = rect.gameObject.AddComponent<HorizontalSlideGotoButton>();
        button.Panel = slidePanel;
        button.PageIndex = pageIndex;
        return button;
    }

    private static void BuildOptionsPage(HorizontalSlidePanel slidePanel)
    {
        RectTransform page = NewPage("OptionsPage", slidePanel, 0);
        // The options page carries its own OptionsPanel.
        OptionsPanel optionsPanel = page.gameObject.AddComponent<OptionsPanel>();
        NewText<LocalizedText>("OptionsTitle", page, new Vector2(0.0f, 450.0f), LINE, "%Options");

        // The three toggles are 130 units apart: y 250, 120 and -10.
        NewToggle<MusicToggle>("MusicToggle", page, new Vector2(0.0f, 250.0f), "%Music");
        NewToggle<SoundFXToggle>("SoundFXToggle", page, new Vector2(0.0f, 120.0f), "%SoundFX");
        NewToggle<PowerSavingToggle>("PowerSavingToggle", page, new Vector2(0.0f, -10.0f), "%PowerSaving");

        Image dropdownImage = NewImage<Image>("LanguageDropdown", page, new Vector2(0.0f, -140.0f), new Vector2(400.0f, 100.0f), new Color(0.3f, 0.3f, 0.4f));
        dropdownImage.raycastTarget = true;
        BaseDropdown dropdown = dropdownImage.gameObject.AddComponent<BaseDropdown>();
        dropdown.targetGraphic = dropdownImage;
        dropdown.captionText = NewText<Text>("LanguageDropdownLabel", dropdownImage.transform, Vector2.zero, new Vector2(400.0f, 100.0f), "");
        // The options' indices follow the order they are added: English is 0 and Français is 1.
        dropdown.options.Add(new Dropdown.OptionData("English"));
        dropdown.options.Add(new Dropdown.OptionData("Français"));
        // The chosen index is not passed along; the listener only calls
        // OptionsPanel.OnLanguageChanged, which has the dropdown through LanguageDropdown.
        dropdown.onValueChanged.AddListener(value => optionsPanel.OnLanguageChanged());
        optionsPanel.LanguageDropdown = dropdown;

        // The back button goes to page 1, the main page.
        NewGotoButton("OptionsToMainButton", page, new Vector2(0.0f, -450.0f), slidePanel, 1, "%Back");
    }

    private static void NewToggle<T>(string name, RectTransform page, Vector2 position, string label) where T : BaseToggle
    {
        // The background is the toggle's press target; its label is offset left by 50 and its
        // check sits on the right at x 150.
        Image background = NewImage<Image>(name, page, position, new Vector2(400.0f, 100.0f), new Color(0.3f, 0.3f, 0.4f));
        background.raycastTarget = true;
        NewText<LocalizedText>(name + "Label", background.transform, new Vector2(-50.0f, 0.0f), new Vector2(300.0f, 100.0f), label);
        Image check = NewImage<Image>(name + "Check", background.transform, new Vector2(150.0f, 0.0f), new Vector2(50.0f, 50.0f), Color.white);
        T toggle = background.gameObject.AddComponent<T>();
        toggle.targetGraphic = background;
        // graphic is the check mark the toggle shows when it is on.
        toggle.graphic = check;
    }

    private static void BuildMainMenuPage(HorizontalSlidePanel slidePanel, MenuPanel menuPanel)
    {
        RectTransform page = NewPage("MainMenuPage", slidePanel, 1);
        MainMenuPanel mainMenuPanel = page.gameObject.AddComponent<MainMenuPanel>();
        mainMenuPanel.HorizontalSlidePanel = slidePanel;

        // The puzzle number sits between the previous and next buttons, at x -190 and 190 on the
        // same row.
        menuPanel.PuzzleNumberText = NewText<Text>("MenuPuzzleNumberText", page, new Vector2(0.0f, 470.0f), new Vector2(200.0f, 80.0f), "");
        menuPanel.PreviousLevelButton = NewChangePuzzleButton("PreviousPuzzleButton", page, new Vector2(-190.0f, 470.0f), menuPanel, false);
        menuPanel.NextLevelButton = NewChangePuzzleButton("NextPuzzleButton", page, new Vector2(190.0f, 470.0f), menuPanel, true);
        mainMenuPanel.MissionText = NewText<Text>("MenuMissionText", page, new Vector2(0.0f, 330.0f), LINE, "");
        mainMenuPanel.CreditsText = NewText<Text>("MenuCreditsText", page, new Vector2(0.0f, -310.0f), LINE, "");

        // The bottom row is five buttons at y -420, 135 apart from x -270 to 270; credits sits
        // alone below at -540.
        NewGotoButton("OptionsButton", page, new Vector2(-270.0f, -420.0f), slidePanel, 0, "%Options");
        menuPanel.LeaderboardButton = NewButton<LeaderboardButton>("LeaderboardButton", page, new Vector2(-135.0f, -420.0f), BUTTON, "%Leaderboard");
        menuPanel.AchievementsButton = NewButton<AchievementsButton>("AchievementsButton", page, new Vector2(0.0f, -420.0f), BUTTON, "%Achievements");
        NewButton<NoAdsButton>("NoAdsButton", page, new Vector2(135.0f, -420.0f), BUTTON, "%NoAds");
        // The menu keeps the skins button as a GameObject.
        mainMenuPanel.SkinPanelButton = NewGotoButton("SkinsButton", page, new Vector2(270.0f, -420.0f), slidePanel, 2, "%Skins").gameObject;
        NewButton<CreditsButton>("CreditsButton", page, new Vector2(0.0f, -540.0f), BUTTON, "%Credits");
    }

    private static ChangePuzzleButton NewChangePuzzleButton(string name, RectTransform page, Vector2 position, MenuPanel menuPanel, bool increment)
    {
        RoundedCornersRect rect = NewRounded(name, page, position, BUTTON, SkinColor.Button, Color.white);
        rect.raycastTarget = true;
        // A plain Text, so the "<" and ">" labels are never looked up as keys.
        NewText<Text>(name + "Label", rect.transform, Vector2.zero, BUTTON, increment ? ">" : "<");
        ChangePuzzleButton button = rect.gameObject.AddComponent<ChangePuzzleButton>();
        button.MenuPanel = menuPanel;
        button.Increment = increment;
        return button;
    }

    private static void BuildSkinsPage(HorizontalSlidePanel slidePanel)
    {
        RectTransform page = NewPage("SkinsPage", slidePanel, 2);
        SkinPanel skinPanel = page.gameObject.AddComponent<SkinPanel>();
        skinPanel.HorizontalSlidePanel = slidePanel;
        NewText<LocalizedText>("SkinsTitle", page, new Vector2(0.0f, 540.0f), LINE, "%Skins");

        // The scroll view is 620 by 880 at y 40; its faint background takes the pointer, so drags
        // start on it.
        Image scroll = NewImage<Image>("SkinScrollView", page, new Vector2(0.0f, 40.0f), new Vector2(620.0f, 880.0f), new Color(0.0f, 0.0f, 0.0f, 0.1f));
        scroll.raycastTarget = true;
        RectTransform viewport = NewRect("SkinViewport", scroll.transform, Vector2.zero, new Vector2(620.0f, 880.0f));
        // RectMask2D clips the rows to the viewport.
        viewport.gameObject.AddComponent<RectMask2D>();
        // Rows stack down from the content's top, which starts at the viewport's top.
        RectTransform content = NewRect("SkinContent", viewport, new Vector2(0.0f, 440.0f), new Vector2(600.0f, 150.0f));
        // The content's y of 440 is half the viewport's 880. With the pivot on its top edge, the
        // content's top starts at the viewport's top and it grows downward as rows are added.
        content.pivot = new Vector2(0.5f, 1.0f);
        NestedScrollRect scrollRect = scroll.gameObject.AddComponent<NestedScrollRect>();
        scrollRect.content = content;
        scrollRect.viewport = viewport;
        // Scrolling is vertical only.
        scrollRect.horizontal = false;
        scrollRect.vertical = true;
        skinPanel.ScrollView = scrollRect;
        skinPanel.Content = content;

        // The scrollbar is at x 320, just right of the view, whose right edge is at 310.
        RectTransform scrollbar = NewRect("SkinScrollbar", page, new Vector2(320.0f, 40.0f), new Vector2(10.0f, 880.0f));
        FadingScrollbar fadingScrollbar = scrollbar.gameObject.AddComponent<FadingScrollbar>();
        fadingScrollbar.NestedScrollRect = scrollRect;
        // The handle is 10 by 200 in half-transparent white.
        fadingScrollbar.Handle = NewImage<Image>("SkinScrollbarHandle", scrollbar, Vector2.zero, new Vector2(10.0f, 200.0f), new Color(1.0f, 1.0f, 1.0f, 0.5f));

        skinPanel.SkinElementPrefab = SkinElementPrefab();
        NewGotoButton("SkinsToMainButton", page, new Vector2(0.0f, -480.0f), slidePanel, 1, "%Back");
    }

    /// <summary>
    /// One row of the skin list: a small board in the skin's colours, its name and the active mark.
    /// </summary>
    private static GameObject SkinElementPrefab()
    {
        Vector2 size = new Vector2(600.0f, 150.0f);
        Image background = NewImage<Image>("SkinElement", s_Prefabs, Vector2.zero, size, new Color(0.2f, 0.2f, 0.25f));
        background.raycastTarget = true;
        RectTransform row = background.rectTransform;
        // Anchors and pivot at the top centre, like the content, so each row hangs from the point
        // it is placed at.
        row.anchorMin = row.anchorMax = row.pivot = new Vector2(0.5f, 1.0f);
        SkinElement element = row.gameObject.AddComponent<SkinElement>();
        element.Background = background;
        // Each row clips its own children with a RectMask2D.
        element.Mask = row.gameObject.AddComponent<RectMask2D>();

        // The preview is a clear 110-unit square at x -220 that holds the 2 by 2 tiles.
        RoundedCornersRect preview = NewRounded("SkinPreview", row, new Vector2(-220.0f, 0.0f), new Vector2(110.0f, 110.0f), SkinColor.None, Color.clear);
        element.Tile1 = new RoundedCornersRect[2];
        element.Tile2 = new RoundedCornersRect[2];
        for (int i = 0; i < 2; ++i)
        {
            // Tile1 takes one diagonal, (-27.5, 27.5) and (27.5, -27.5), and Tile2 the other, so
            // four 55-unit squares fill the 110-unit preview as a checker.
            element.Tile1[i] = NewRounded("SkinTile1_" + i, preview.transform, new Vector2(i == 0 ? -27.5f : 27.5f, i == 0 ? 27.5f : -27.5f), new Vector2(55.0f, 55.0f), SkinColor.None, Color.white);
            element.Tile2[i] = NewRounded("SkinTile2_" + i, preview.transform, new Vector2(i == 0 ? 27.5f : -27.5f, i == 0 ? 27.5f : -27.5f), new Vector2(55.0f, 55.0f), SkinColor.None, Color.white);
        }
        element.Runes = new RoundedCornersRect[4];
        for (int i = 0; i < 4; ++i)
        {
            // Four thin runes at x -110, -70, -30 and 10, 40 apart.
            element.Runes[i] = NewRounded("SkinRune" + i, row, new Vector2(-110.0f + 40.0f * i, 0.0f), new Vector2(16.0f, 60.0f), SkinColor.None, Color.white);
        }
        // The preview's shadow has no rounded rect to follow, and is of ShadowType.Other.
        element.PreviewShadow = NewLongShadow("SkinPreviewShadow", row, preview.rectTransform, null, ShadowType.Other);
        element.PreviewShadowImage = element.PreviewShadow.GetComponent<Image>();
        element.SkinName = NewText<Text>("SkinName", row, new Vector2(110.0f, 0.0f), new Vector2(220.0f, 80.0f), "");
        element.ActivePanel = NewRounded("SkinActivePanel", row, new Vector2(240.0f, 0.0f), new Vector2(80.0f, 80.0f), SkinColor.None, Color.white);
        element.ActiveIcon = NewImage<Image>("SkinActiveIcon", element.ActivePanel.transform, Vector2.zero, new Vector2(30.0f, 30.0f), Color.white);
        element.ActiveShadow = NewLongShadow("SkinActiveShadow", row, element.ActivePanel.rectTransform, element.ActivePanel, ShadowType.Button);
        // Unselect holds Darkness at 1 for 0.2 s; Select takes it from 1 to 0 over 0.2 s.
        element.Animator = AddAnimator(element,
            CurveClip(new AnimationClip("SkinElementUnselect", 0.2f), typeof(SkinElement), "Darkness", 1.0f, 1.0f),
            CurveClip(new AnimationClip("SkinElementSelect", 0.2f), typeof(SkinElement), "Darkness", 1.0f, 0.0f));
        return row.gameObject;
    }

    //
    // Hint panel
    //

    private static HintPanel BuildHintPanel(RectTransform canvas, GamePanel gamePanel)
    {
        // Built inactive. Its open clip shows the credits button at 0.2 s and the ad button at
        // 0.25 s; its close clip hides both at 0.02 s and ends at 0.28 s.
        RectTransform panel = NewRect("HintPanel", canvas, Vector2.zero, SCREEN, false);
        HintPanel hintPanel = panel.gameObject.AddComponent<HintPanel>();
        hintPanel.GamePanel = gamePanel;
        hintPanel.Board = gamePanel.Board;
        hintPanel.HintButton = gamePanel.HintButton;
        hintPanel.Animator = AddAnimator(hintPanel,
            new AnimationClip("HintPanelOpen", 0.3f, At(0.2f, "ShowSpendCreditsButton"), At(0.25f, "ShowWatchAdButton")),
            new AnimationClip("HintPanelClose", 0.3f, At(0.02f, "HideSpendCreditsButton"), At(0.02f, "HideWatchAdButton"), At(0.28f, "OnAnimationEnd")));

        // A tap on the darkened screen reaches the panel and closes it.
        hintPanel.Darkener = NewImage<Image>("HintDarkener", panel, Vector2.zero, SCREEN, new Color(0.0f, 0.0f, 0.0f, 0.6f));
        hintPanel.Darkener.raycastTarget = true;
        NewText<LocalizedText>("HintTitle", panel, new Vector2(0.0f, 300.0f), LINE, "%Hint");
        // Plain Text fields that HintPanel fills with counts.
        hintPanel.HintsUsedText = NewText<Text>("HintsUsedText", panel, new Vector2(0.0f, 220.0f), LINE, "");
        hintPanel.RemainingCreditsText = NewText<Text>("HintCreditsText", panel, new Vector2(0.0f, 150.0f), LINE, "");

        // Two wide buttons at x -150 and 150, each reaching the hint button.
        HintCreditsButton creditsButton = NewButton<HintCreditsButton>("HintCreditsButton", panel, new Vector2(-150.0f, 0.0f), WIDE_BUTTON, "%HintPay");
        creditsButton.HintButton = gamePanel.HintButton;
        WireHintBaseButton(creditsButton);
        HintAdButton adButton = NewButton<HintAdButton>("HintAdButton", panel, new Vector2(150.0f, 0.0f), WIDE_BUTTON, "%HintWatchAd");
        adButton.HintButton = gamePanel.HintButton;
        WireHintBaseButton(adButton);
        // The hint button also keeps the ad button.
        gamePanel.HintButton.HintAdButton = adButton;
        hintPanel.SpendCreditsButton = creditsButton;
        hintPanel.WatchAdButton = adButton;

        // The close button is a plain rounded rect with an "X" and a HintCloseButton; it has no
        // Animator.
        RoundedCornersRect close = NewRounded("HintCloseButton", panel, new Vector2(0.0f, -200.0f), BUTTON, SkinColor.Button, Color.white);
        close.raycastTarget = true;
        NewText<Text>("HintCloseButtonLabel", close.transform, Vector2.zero, BUTTON, "X");
        close.gameObject.AddComponent<HintCloseButton>().HintPanel = hintPanel;
        return hintPanel;
    }

    private static void WireHintBaseButton(HintBaseButton button)
    {
        // Graphic is the RoundedCornersRect that NewButton adds, and the cast below relies on it;
        // a button built some other way would not have one.
        button.Graphic = button.GetComponent<RoundedCornersRect>();
        button.LongShadow = NewLongShadow(button.name + "Shadow", button.transform, (RectTransform)button.transform, (RoundedCornersRect)button.Graphic, ShadowType.Button);
    }

    //
    // End of a puzzle
    //

    private static EndGamePanel BuildEndGamePanel(RectTransform canvas, GamePanel gamePanel)
    {
        RectTransform panel = NewRect("EndGamePanel", canvas, Vector2.zero, SCREEN, false);
        EndGamePanel endGamePanel = panel.gameObject.AddComponent<EndGamePanel>();
        endGamePanel.GamePanel = gamePanel;
        // Open lasts 0.6 s: credits anim at 0.3, sounds at 0.4, Facebook at 0.45, Twitter at 0.5.
        // Close hides both buttons at 0.02 s and ends at 0.48 s.
        endGamePanel.Animator = AddAnimator(endGamePanel,
            new AnimationClip("EndGamePanelOpen", 0.6f, At(0.3f, "OnStartCreditsAnimation"), At(0.4f, "OnPlayFacebookTwitterSounds"), At(0.45f, "OnShowFacebookButton"), At(0.5f, "OnShowTwitterButton")),
            new AnimationClip("EndGamePanelClose", 0.5f, At(0.02f, "OnHideFacebookButton"), At(0.02f, "OnHideTwitterButton"), At(0.48f, "OnAnimationEnd")));

        SkinnedImage background = NewImage<SkinnedImage>("EndGameBackground", panel, Vector2.zero, SCREEN, new Color(0.1f, 0.1f, 0.15f, 0.9f));
        background.SkinColor = SkinColor.EndGameBackground;
        // The background takes the pointer, so presses do not reach the game panel beneath.
        background.raycastTarget = true;
        NewText<LocalizedText>("EndGameTitle", panel, new Vector2(0.0f, 540.0f), LINE, "%PuzzleComplete");
        endGamePanel.PuzzleNumberText = NewText<Text>("EndPuzzleNumberText", panel, new Vector2(0.0f, 460.0f), LINE, "");

        // The reward panels stand at y 320, 200, 80 and -60: 120 apart, with the total 140 below
        // the last one.
        endGamePanel.DailyGift = NewRewardPanel("DailyGift", panel, 320.0f, "%DailyGift");
        endGamePanel.MissionComplete = NewRewardPanel("MissionComplete", panel, 200.0f, "%MissionComplete");
        endGamePanel.PuzzleCleared = NewRewardPanel("PuzzleCleared", panel, 80.0f, "%PuzzleCleared");
        endGamePanel.Total = NewRewardPanel("Total", panel, -60.0f, "%Total");
        // The progress bar hangs 65 units below the total, 500 by 16.
        RectTransform progress = NewRect("ProgressIndicator", endGamePanel.Total.transform, new Vector2(0.0f, -65.0f), new Vector2(500.0f, 16.0f));
        NewImage<Image>("ProgressBackground", progress, Vector2.zero, new Vector2(500.0f, 16.0f), new Color(1.0f, 1.0f, 1.0f, 0.2f));
        ProgressIndicator progressIndicator = progress.gameObject.AddComponent<ProgressIndicator>();
        // The bar starts 0 units wide on a 20% white track.
        progressIndicator.ProgressBar = NewImage<Image>("ProgressBar", progress, Vector2.zero, new Vector2(0.0f, 16.0f), Color.white).rectTransform;
        endGamePanel.Total.ProgressIndicator = progressIndicator;

        NextLevelButton next = NewButton<NextLevelButton>("NextLevelButton", panel, new Vector2(0.0f, -280.0f), WIDE_BUTTON, null);
        next.GetComponent<RoundedCornersRect>().SkinColor = SkinColor.EndGamePlayButton;
        next.EndGamePanel = endGamePanel;
        // Both labels fill the whole button; the win-a-prize one starts disabled, so only the next
        // label shows at first.
        next.PlayIcon = NewText<LocalizedText>("NextLevelPlayIcon", next.transform, Vector2.zero, WIDE_BUTTON, "%Next");
        next.WinAPrizeText = NewText<LocalizedText>("NextLevelWinAPrizeText", next.transform, Vector2.zero, WIDE_BUTTON, "%WinAPrize");
        next.WinAPrizeText.enabled = false;
        endGamePanel.NextLevelButton = next;
        // PlayNext is the same object as NextLevelButton.
        endGamePanel.PlayNext = next.gameObject;

        // "Facebook" and "Twitter" have no '%', so they are shown as they are.
        endGamePanel.FacebookButton = NewButton<FacebookButton>("FacebookButton", panel, new Vector2(-150.0f, -460.0f), WIDE_BUTTON, "Facebook");
        endGamePanel.FacebookButton.GetComponent<RoundedCornersRect>().SkinColor = SkinColor.EndGameShareButtons;
        endGamePanel.TwitterButton = NewButton<TwitterButton>("TwitterButton", panel, new Vector2(150.0f, -460.0f), WIDE_BUTTON, "Twitter");
        endGamePanel.TwitterButton.GetComponent<RoundedCornersRect>().SkinColor = SkinColor.EndGameShareButtons;
        return endGamePanel;
    }

    private static RewardPanel NewRewardPanel(string name, RectTransform panel, float y, string description)
    {
        Image image = NewImage<Image>(name, panel, new Vector2(0.0f, y), new Vector2(500.0f, 100.0f), new Color(1.0f, 1.0f, 1.0f, 0.1f));
        RewardPanel reward = image.gameObject.AddComponent<RewardPanel>();
        reward.DescriptionText = NewText<LocalizedText>(name + "Text", image.transform, new Vector2(-80.0f, 0.0f), new Vector2(320.0f, 80.0f), description);
        reward.RewardValue = NewText<Text>(name + "Value", image.transform, new Vector2(170.0f, 0.0f), new Vector2(140.0f, 80.0f), "");
        // Hidden until its turn: the first (default) clip keeps it hidden, open shows it, close hides it.
        CanvasGroup group = image.gameObject.AddComponent<CanvasGroup>();
        // Alpha is set to 0 directly, so the panel is hidden even before its animator first runs.
        group.alpha = 0.0f;
        // A clip of zero length that holds alpha at 0.
        AnimationClip hidden = new AnimationClip("RewardPanelHidden", 0.0f);
        hidden.SetCurve("", typeof(CanvasGroup), "alpha", new AnimationCurve(new Keyframe(0.0f, 0.0f)));
        AnimationClip open = new AnimationClip("RewardPanelOpen", 0.3f);
        open.SetCurve("", typeof(CanvasGroup), "alpha", AnimationCurve.Linear(0.0f, 0.0f, 0.3f, 1.0f));
        AnimationClip close = new AnimationClip("RewardPanelClose", 0.3f);
        close.SetCurve("", typeof(CanvasGroup), "alpha", AnimationCurve.Linear(0.0f, 1.0f, 0.3f, 0.0f));
        reward.Animator = AddAnimator(reward, hidden, open, close);
        return reward;
    }

    private static SkinUnlockPanel BuildSkinUnlockPanel(RectTransform canvas, GamePanel gamePanel)
    {
        RectTransform panel = NewRect("SkinUnlockPanel", canvas, Vector2.zero, SCREEN, false);
        SkinUnlockPanel skinUnlockPanel = panel.gameObject.AddComponent<SkinUnlockPanel>();
        skinUnlockPanel.GamePanel = gamePanel;
        // Held at its first frame (speed 0) until OnPay; the events then unlock the skin and move on.
        skinUnlockPanel.Animator = AddAnimator(skinUnlockPanel,
            new AnimationClip("SkinUnlock", 1.5f,
                At(0.1f, "OnPlayUnlockAnimationSound"),
                At(0.3f, "SpawnBubbles", 0),
                At(0.5f, "SpawnBubbles", 1),
                At(0.7f, "SetSkinActive"),
                At(1.0f, "OnUnmuteMusic"),
                At(1.2f, "StartNextPuzzle"),
                At(1.48f, "OnAnimationEnd")));

        Image background = NewImage<Image>("SkinUnlockBackground", panel, Vector2.zero, SCREEN, new Color(0.1f, 0.1f, 0.15f, 0.95f));
        background.raycastTarget = true;
        NewText<LocalizedText>("SkinUnlockTitle", panel, new Vector2(0.0f, 450.0f), LINE, "%NewSkin");
        skinUnlockPanel.SkinNameText = NewText<LocalizedText>("SkinUnlockName", panel, new Vector2(0.0f, 370.0f), LINE, "");
        // Four upright runes 33 by 150, at x -150, -50, 50 and 150, 100 apart.
        skinUnlockPanel.Rune1 = NewRounded("SkinUnlockRune1", panel, new Vector2(-150.0f, 150.0f), new Vector2(33.0f, 150.0f), SkinColor.None, Color.white);
        skinUnlockPanel.Rune2 = NewRounded("SkinUnlockRune2", panel, new Vector2(-50.0f, 150.0f), new Vector2(33.0f, 150.0f), SkinColor.None, Color.white);
        skinUnlockPanel.Rune3 = NewRounded("SkinUnlockRune3", panel, new Vector2(50.0f, 150.0f), new Vector2(33.0f, 150.0f), SkinColor.None, Color.white);
        skinUnlockPanel.Rune4 = NewRounded("SkinUnlockRune4", panel, new Vector2(150.0f, 150.0f), new Vector2(33.0f, 150.0f), SkinColor.None, Color.white);

        skinUnlockPanel.BubbleSpawners = new BubbleSpawner[2];
        for (int i = 0; i < 2; ++i)
        {
            // Two areas 360 wide at x -180 and 180, so together they cover the 720-unit width and
            // the full 1280 height.
            RectTransform area = NewRect("BubbleSpawner" + i, panel, new Vector2(i == 0 ? -180.0f : 180.0f, 0.0f), new Vector2(360.0f, 1280.0f));
            BubbleSpawner spawner = area.gameObject.AddComponent<BubbleSpawner>();
            // Each spawner has its own template, of 10 bubbles 40 across.
            spawner.SpawnSpecs = new BubbleCategory[] { BubbleCategory("SkinUnlockBubble" + i, 10, 40.0f) };
            spawner.ParentTransform = area;
            spawner.SpawnTime = 0.5f;
            skinUnlockPanel.BubbleSpawners[i] = spawner;
        }

        // No label; the credits text laid over it is filled in later.
        PayCreditsButton pay = NewButton<PayCreditsButton>("PayCreditsButton", panel, new Vector2(0.0f, -300.0f), WIDE_BUTTON, null);
        pay.SkinUnlockPanel = skinUnlockPanel;
        pay.CreditsText = NewText<Text>("PayCreditsText", pay.transform, Vector2.zero, WIDE_BUTTON, "");
        return skinUnlockPanel;
    }

    private static RatePanel BuildRatePanel(RectTransform canvas)
    {
        RatePanel ratePanel = NewOverlayPanel<RatePanel>("RatePanel", canvas, 0.8f);
        // NewOverlayPanel added the Animator, which is fetched back here.
        ratePanel.Animator = ratePanel.GetComponent<Animator>();
        NewText<LocalizedText>("RateText", ratePanel.transform, new Vector2(0.0f, 150.0f), LINE, "%RateMessage");
        // The two buttons are at x -150 and 150, and each points back at the rate panel.
        NewButton<RateButton>("RateButton", ratePanel.transform, new Vector2(-150.0f, -50.0f), WIDE_BUTTON, "%Rate").RatePanel = ratePanel;
        NewButton<DontRateButton>("DontRateButton", ratePanel.transform, new Vector2(150.0f, -50.0f), WIDE_BUTTON, "%DontRate").RatePanel = ratePanel;
        return ratePanel;
    }

    //
    // Menu's own panels and the intro
    //

    private static CreditsPanel BuildCreditsPanel(RectTransform canvas)
    {
        // Any press on it closes it.
        CreditsPanel creditsPanel = NewOverlayPanel<CreditsPanel>("CreditsPanel", canvas, 0.9f);
        creditsPanel.Animator = creditsPanel.GetComponent<Animator>();
        // The only content is one localized text, 600 by 400.
        NewText<LocalizedText>("CreditsText", creditsPanel.transform, new Vector2(0.0f, 100.0f), new Vector2(600.0f, 400.0f), "%CreditsText");
        return creditsPanel;
    }

    private static NoAdsPanel BuildNoAdsPanel(RectTransform canvas, IAPManager iapManager)
    {
        NoAdsPanel noAdsPanel = NewOverlayPanel<NoAdsPanel>("NoAdsPanel", canvas, 0.8f);
        noAdsPanel.Animator = noAdsPanel.GetComponent<Animator>();
        NewText<LocalizedText>("NoAdsText", noAdsPanel.transform, new Vector2(0.0f, 150.0f), LINE, "%NoAdsMessage");
        ConfirmNoAdsButton confirm = NewButton<ConfirmNoAdsButton>("ConfirmNoAdsButton", noAdsPanel.transform, new Vector2(-150.0f, -50.0f), WIDE_BUTTON, "%Confirm");
        // The confirm button carries the IAPManager, so confirming reaches the purchase; cancel
        // knows only the panel.
        confirm.IAPManager = iapManager;
        confirm.NoAdsPanel = noAdsPanel;
        NewButton<CancelNoAdsButton>("CancelNoAdsButton", noAdsPanel.transform, new Vector2(150.0f, -50.0f), WIDE_BUTTON, "%Cancel").NoAdsPanel = noAdsPanel;
        return noAdsPanel;
    }

    /// <summary>
    /// A hidden, dimmed full-screen panel that takes the pointer, with its open clip and the close
    /// clip that the credits, remove-ads and rate panels all play under the credits panel's name.
    /// </summary>
    private static T NewOverlayPanel<T>(string name, RectTransform canvas, float alpha) where T : MonoBehaviour
    {
        // Built inactive, in black at the given alpha: 0.8 for rate and remove-ads, 0.9 for
        // credits.
        Image panel = NewImage<Image>(name, canvas, Vector2.zero, SCREEN, new Color(0.0f, 0.0f, 0.0f, alpha), false);
        panel.raycastTarget = true;
        T component = panel.gameObject.AddComponent<T>();
        // The open clip is named after the panel, for example RatePanelOpen.
        AddAnimator(component,
            new AnimationClip(name + "Open", 0.3f),
            new AnimationClip("CreditsPanelClose", 0.3f, At(0.28f, "OnAnimationEnd")));
        return component;
    }

    private static StartupSequencePanel BuildStartupSequencePanel(RectTransform canvas, GamePanel gamePanel)
    {
        // Same blue-grey and skin colour as the main background, so the intro blends into it; it
        // takes the pointer, so presses do not pass through while it shows.
        SkinnedImage panel = NewImage<SkinnedImage>("StartupSequencePanel", canvas, Vector2.zero, SCREEN, new Color(0.16f, 0.2f, 0.3f), false);
        panel.SkinColor = SkinColor.BackgroundTop;
        panel.raycastTarget = true;
        StartupSequencePanel startup = panel.gameObject.AddComponent<StartupSequencePanel>();
        startup.GamePanel = gamePanel;
        // The two logo bars cross: a 200 by 50 bar at y 40 and a 50 by 200 bar at the centre.
        startup.SkinnedImages1 = new SkinnedImage[]
        {
            NewImage<SkinnedImage>("LogoBar1", panel.transform, new Vector2(0.0f, 40.0f), new Vector2(200.0f, 50.0f), Color.white),
        };
        startup.SkinnedImages2 = new SkinnedImage[]
        {
            NewImage<SkinnedImage>("LogoBar2", panel.transform, new Vector2(0.0f, 0.0f), new Vector2(50.0f, 200.0f), Color.white),
        };
        // The intro's only clip lasts 1.5 s: logo at 0.1, start sound at 0.3, music at 1.0, end at
        // 1.48.
        AddAnimator(startup, new AnimationClip("StartupSequence", 1.5f,
            At(0.1f, "OnPlayLogoAnimation"),
            At(0.3f, "OnPlayGameStartSound"),
            At(1.0f, "OnStartMusic"),
            At(1.48f, "OnAnimationEnd")));
        return startup;
    }

    /// <summary>
    /// The share snapshot: the board's tiles and the tokens, redrawn from a PuzzleInfo.
    /// </summary>
    private static SharePanel BuildSharePanel(RectTransform shareCanvas)
    {
        SkinnedImage panel = NewImage<SkinnedImage>("SharePanel", shareCanvas, Vector2.zero, SCREEN, new Color(0.16f, 0.2f, 0.3f), false);
        panel.SkinColor = SkinColor.BackgroundTop;
        SharePanel sharePanel = panel.gameObject.AddComponent<SharePanel>();
        sharePanel.PuzzleNumber = NewText<Text>("SharePuzzleNumber", panel.transform, new Vector2(0.0f, 450.0f), LINE, "");
        RectTransform board = NewRect("ShareBoard", panel.transform, new Vector2(0.0f, 60.0f), new Vector2(300.0f, 300.0f));
        // Scaled 1.5, close to the game board's 1.51.
        board.localScale = new Vector3(1.5f, 1.5f, 1.0f);
        sharePanel.Tiles = new RoundedCornersRect[9];
        // The loop builds nine tiles no matter the board size.
        for (int j = 0; j < 9; ++j)
        {
            // Tile j lies at column j % BOARD_SIZE and row j / BOARD_SIZE.
            int x = j % Board.BOARD_SIZE;
            int y = j / Board.BOARD_SIZE;
            // Tiles whose x and y have the same parity take TilePrimary and the others
            // TileSecondary, so neighbours alternate.
            SkinColor color = (x & 1) == (y & 1) ? SkinColor.TilePrimary : SkinColor.TileSecondary;
            sharePanel.Tiles[j] = NewRounded("ShareTile" + j, board, UIUtils.TileSpace2BoardSpace(x, y), new Vector2(100.0f, 100.0f), color, Color.gray);
        }
        sharePanel.TokensLayout = NewRect("ShareTokens", panel.transform, new Vector2(0.0f, -360.0f), new Vector2(600.0f, 150.0f));
        sharePanel.Tokens = new RectTransform[3];
        sharePanel.HRunes = new RoundedCornersRect[3];
        sharePanel.VRunes = new RoundedCornersRect[3];
        for (int i = 0; i < 3; ++i)
        {
            // Three token places at x -200, 0 and 200.
            sharePanel.Tokens[i] = NewRect("ShareToken" + i, sharePanel.TokensLayout, new Vector2(-200.0f + 200.0f * i, 0.0f), new Vector2(100.0f, 100.0f));
            // Each token holds both a horizontal and a vertical rune in the same place.
            sharePanel.HRunes[i] = NewRounded("ShareTokenH" + i, sharePanel.Tokens[i], Vector2.zero, new Vector2(90.0f, 33.0f), SkinColor.None, Color.white);
            sharePanel.VRunes[i] = NewRounded("ShareTokenV" + i, sharePanel.Tokens[i], Vector2.zero, new Vector2(33.0f, 90.0f), SkinColor.None, Color.white);
        }
        // The fake rune template goes under the prefab holder like the others.
        sharePanel.FakeRunePrefab = NewRounded("ShareFakeRune", s_Prefabs, Vector2.zero, new Vector2(90.0f, 33.0f), SkinColor.None, Color.white).gameObject;
        return sharePanel;
    }

    //
    // Helpers
    //

    private static T NewObject<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the new object keeps its default local position, rotation
        // and scale under its parent.
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    private static RectTransform NewRect(string name, Transform parent, Vector2 position, Vector2 size, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // A panel made inactive here keeps activeSelf false, so it stays hidden when the root is
        // activated.
        go.SetActive(active);
        RectTransform rect = go.GetComponent<RectTransform>();
        // A new RectTransform has its anchors and pivot at the centre, so the position below is an
        // offset from the parent's centre and the size is the actual size.
        rect.SetParent(parent, false);
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
        return rect;
    }

    /// <summary>
    /// A graphic of a plain colour that lets the pointer through unless told otherwise.
    /// </summary>
    private static T NewImage<T>(string name, Transform parent, Vector2 position, Vector2 size, Color color, bool active = true) where T : Graphic
    {
        T graphic = NewRect(name, parent, position, size, active).gameObject.AddComponent<T>();
        graphic.color = color;
        // Off by default; the builders above turn it on only where presses must be caught.
        graphic.raycastTarget = false;
        return graphic;
    }

    private static T NewText<T>(string name, Transform parent, Vector2 position, Vector2 size, string text) where T : Text
    {
        T label = NewImage<T>(name, parent, position, size, Color.white);
        // For a LocalizedText the setter stores the text as its tag. If
        // LocalizationManager.Instance is still null at this point, the key itself is shown, and
        // LocalizedText.Awake shows it again once activation wakes the text.
        label.text = text;
        return label;
    }

    private static RoundedCornersRect NewRounded(string name, Transform parent, Vector2 position, Vector2 size, SkinColor skinColor, Color color)
    {
        RoundedCornersRect rect = NewImage<RoundedCornersRect>(name, parent, position, size, color);
        rect.SkinColor = skinColor;
        // Every rounded rect starts at 0.3; callers overwrite it where they need another value.
        rect.GlobalRoundedness = 0.3f;
        return rect;
    }

    /// <summary>
    /// A button: a rounded rect in the skin's button colour that takes the pointer, an optional
    /// label, and the animator every BaseButton drives.
    /// </summary>
    private static T NewButton<T>(string name, Transform parent, Vector2 position, Vector2 size, string label) where T : BaseButton
    {
        RoundedCornersRect rect = NewRounded(name, parent, position, size, SkinColor.Button, Color.white);
        rect.raycastTarget = true;
        if (label != null)
        {
            NewText<LocalizedText>(name + "Label", rect.transform, Vector2.zero, size, label);
        }
        T button = rect.gameObject.AddComponent<T>();
        // The Animator's only clip is a 0.1 s idle clip.
        button.Animator = AddAnimator(button, new AnimationClip("ButtonIdle", 0.1f));
        return button;
    }

    /// <summary>
    /// A long shadow cast by parentTransform (shaped by its rounded rect, if any).
    /// </summary>
    private static LongShadow NewLongShadow(string name, Transform parent, RectTransform parentTransform, RoundedCornersRect roundedRect, ShadowType shadowType)
    {
        // The shadow starts at zero size, in 20% black, and follows the skin through ShadowTop.
        SkinnedImage image = NewImage<SkinnedImage>(name, parent, Vector2.zero, Vector2.zero, new Color(0.0f, 0.0f, 0.0f, 0.2f));
        image.SkinColor = SkinColor.ShadowTop;
        LongShadow shadow = image.gameObject.AddComponent<LongShadow>();
        shadow.ParentTransform = parentTransform;
        shadow.RoundedRect = roundedRect;
        shadow.ShadowType = shadowType;
        return shadow;
    }

    private static Animator AddAnimator(Component component, params AnimationClip[] clips)
    {
        Animator animator = component.gameObject.AddComponent<Animator>();
        // The first clip passed is the animator's starting state, which the prefab builders rely
        // on when they order their clips.
        animator.runtimeAnimatorController = new RuntimeAnimatorController(clips);
        return animator;
    }

    /// <summary>
    /// A step curve for an object's active state: off from the clip's start, on from the given time.
    /// </summary>
    private static AnimationCurve ShownFrom(float time)
    {
        // The infinite out-tangent on the first key makes the curve hold at 0 and jump to 1 at the
        // given time rather than ramp; with ShownFrom(0.3) the object is off for the clip's first
        // 0.3 s.
        return new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, float.PositiveInfinity), new Keyframe(time, 1.0f));
    }

    private static AnimationEvent At(float time, string functionName, int intParameter = 0)
    {
        // The int parameter defaults to 0 and matters only for handlers that take one, such as
        // SpawnBubbles.
        return new AnimationEvent { time = time, functionName = functionName, intParameter = intParameter };
    }
}

/// <summary>
/// Stands in for the grid layout of the board's tiles layer: each tile sits at its place on the
/// board, 100 units from its neighbours as UIUtils says, and is named after it, e.g. "Tile(1,2)".
/// </summary>
public class TileLayout : MonoBehaviour
{
    /// <summary>
    /// Runs every frame, so a tile given a new place is moved and renamed by the next frame.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            // Children without a Tile component are left where they are.
            Tile tile = transform.GetChild(i).GetComponent<Tile>();
            if (tile != null)
            {
                ((RectTransform)tile.transform).anchoredPosition = UIUtils.TileSpace2BoardSpace(tile);
                // The position in the name lets a command such as "tap Tile(1,2)" name a tile.
                tile.name = "Tile(" + tile.GetX() + "," + tile.GetY() + ")";
            }
        }
    }
}

/// <summary>
/// Stands in for a horizontal layout: the active children side by side, centred, Spacing apart.
/// </summary>
public class RowLayout : MonoBehaviour
{
    /// <summary>
    /// The distance between neighbouring children's centres, in canvas units.
    /// </summary>
    public float Spacing;

    private void Update()
    {
        // First pass: count the active children, so the row can be centred.
        int count = 0;
        for (int i = 0; i < transform.childCount; ++i)
        {
            // activeSelf is used, so a child counts as long as it is switched on itself, whatever
            // its parents' state.
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                ++count;
            }
        }

        int index = 0;
        for (int i = 0; i < transform.childCount; ++i)
        {
            RectTransform child = (RectTransform)transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                // x = (index - (count - 1) / 2) × Spacing: three children 30 apart go to -30, 0
                // and 30, two go to -15 and 15, and with none active nothing moves.
                child.anchoredPosition = new Vector2((index - (count - 1) * 0.5f) * Spacing, 0.0f);
                ++index;
            }
        }
    }
}
