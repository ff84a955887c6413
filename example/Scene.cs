/*
 * Builds the whole scene in code between Engine.BeginLoad and Engine.EndLoad. It creates a main
 * camera and a camera target at the same spot, an inactive Prefabs holder of templates, and a
 * Loader whose GuiPreLoad receives the core GUI, character and location prefabs. Small helpers
 * make named objects that take their parent's layer, buttons that send messages to target objects,
 * and windows that start inactive. Nearly all wiring is done by assigning component fields, so a
 * controller's references point at objects built earlier in the same method, and objects that are
 * referenced must be created first.
 */
using UnityEngine;

/// <summary>
/// The scene as Unity would load it: the camera, the camera target, the loader and, under an
/// inactive holder, the prefabs the loader instantiates (core GUI, character, location) with the
/// weapon, falling item, particle and decal prefabs. Art is blank: clips and sounds have a name
/// and a length, sprites are names. The GUI stands far from the game view, so a touch on the view
/// never lands on a button: buttons are clicked by name.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Layer numbers used for collision and rendering; LayerUI 5 gives the UI camera its culling
    /// mask of 1 &lt;&lt; 5 = 32.
    /// </summary>
    public const int LayerUI = 5, LayerChar = 8, LayerWeapon = 9, LayerLocation = 10;

    /// <summary>
    /// The layer is copied from the parent only at creation, so a parent whose layer is changed
    /// afterwards passes the new layer only to children made after that. Positions are local to the
    /// parent.
    /// </summary>
    private static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            go.layer = parent.layer;
        }
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// The collider is returned so callers can store it in controller fields.
    /// </summary>
    private static BoxCollider Box(GameObject go, float sx, float sy, float sz)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(sx, sy, sz);
        return box;
    }

    /// <summary>
    /// The text defaults to empty, which Game.Screen skips until a script sets it.
    /// </summary>
    private static UILabel Label(string name, GameObject parent, string text = "")
    {
        UILabel label = Obj(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    /// <summary>A button object: a collider, an image button, and a message to each target.</summary>
    private static GameObject Button(string name, GameObject parent, params object[] targetsAndFunctions)
    {
        // Arguments come in target and function-name pairs, added as one UIButtonMessage per pair;
        // a trailing unpaired element is ignored by the i + 1 bound, and no arguments means no
        // messages. The sprite is named after the button.
        GameObject go = Obj(name, parent);
        Box(go, 0.1f, 0.1f, 0.1f);
        go.AddComponent<UIImageButton>();
        go.AddComponent<UISprite>().spriteName = name;
        for (int i = 0; i + 1 < targetsAndFunctions.Length; i += 2)
        {
            UIButtonMessage message = go.AddComponent<UIButtonMessage>();
            message.target = (GameObject)targetsAndFunctions[i];
            message.functionName = (string)targetsAndFunctions[i + 1];
        }
        return go;
    }

    private static GameObject Window(string name, GameObject parent)
    {
        // Windows start inactive until some controller switches them on.
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        return go;
    }

    public static void Build()
    {
        Engine.BeginLoad();

        // The camera sits at (0, 1.2, 6) turned 180 degrees about Y, so it looks toward negative Z
        // and screen-left is world +X.
        GameObject camera = Obj("MainCamera", null, 0, 1.2f, 6f);
        camera.tag = "MainCamera";
        camera.transform.eulerAngles = new Vector3(0, 180, 0);
        camera.AddComponent<Camera>();

        GameObject cameraTarget = Obj("CameraTarget", null, 0, 1.2f, 6f);
        cameraTarget.tag = "CameraTarget";
        cameraTarget.transform.eulerAngles = new Vector3(0, 180, 0);
        cameraTarget.AddComponent<CameraInit>().fieldOfView = 60f;

        GameObject prefabs = Obj("Prefabs", null);
        // The holder is inactive; everything parented under it is a template for the loader or a
        // controller to copy.
        prefabs.SetActive(false);

        // The same three weapon templates, in this order, are later given to the WeaponController;
        // damage is 10 for knife, 15 for brick and 5 for pistol.
        Weapon[] weapons = {
            WeaponPrefab("knife", prefabs, Weapon.WeaponType.WT_STUCK, 10f),
            WeaponPrefab("brick", prefabs, Weapon.WeaponType.WT_BOUNCE, 15f),
            WeaponPrefab("pistol", prefabs, Weapon.WeaponType.WT_SHOOT, 5f)
        };

        GameObject loader = Obj("Loader", null);
        GuiPreLoad preLoad = loader.AddComponent<GuiPreLoad>();
        preLoad.speed = 0.2f;
        Obj("LoaderBar", loader).AddComponent<UISlider>();
        GameObject loaderBack = Obj("LoaderBack", loader);
        loaderBack.AddComponent<UISprite>();
        // The loader's back sprite fades from white to fully transparent over 0.5 seconds and then
        // calls OnPreLoadFinished on the loader; it stays disabled until something enables it.
        TweenColor loaderTween = loaderBack.AddComponent<TweenColor>();
        loaderTween.from = Color.white;
        loaderTween.to = new Color(1, 1, 1, 0);
        loaderTween.duration = 0.5f;
        loaderTween.eventReceiver = loader;
        loaderTween.callWhenFinished = "OnPreLoadFinished";
        loaderTween.enabled = false;

        // All three prefabs are built here, under the inactive holder, before EndLoad closes the
        // load.
        preLoad.prefabCoreGui = CoreGui(prefabs);
        preLoad.prefabCharacter = CharacterPrefab(prefabs, weapons);
        preLoad.prefabLocation = Location(prefabs);

        Engine.EndLoad();
    }

    private static Weapon WeaponPrefab(string name, GameObject prefabs, Weapon.WeaponType type, float damage)
    {
        GameObject go = Obj(name, prefabs);
        // Set after Obj so the weapon leaves the holder's layer for LayerWeapon; the collider is a
        // 0.1 x 0.1 x 0.3 box.
        go.layer = LayerWeapon;
        go.AddComponent<Rigidbody>();
        Box(go, 0.1f, 0.1f, 0.3f);
        Weapon weapon = go.AddComponent<Weapon>();
        weapon.type = type;
        weapon.damage = damage;
        if (type == Weapon.WeaponType.WT_SHOOT)
        {
            // Only the shooting type is kinematic, so the knife and brick bodies are left to
            // physics.
            go.rigidbody.isKinematic = true;
        }
        return weapon;
    }

    private static GameObject Location(GameObject prefabs)
    {
        GameObject location = Obj("Location", prefabs);
        // The ground box is 1 tall and centred at y = -0.5, so its top face is at y = 0, where the
        // character's feet and the shadow rest.
        GameObject ground = Obj("Ground", location, 0, -0.5f, 0);
        ground.layer = LayerLocation;
        Box(ground, 40f, 1f, 10f);
        ScreenColliders screen = location.AddComponent<ScreenColliders>();
        screen.numLocationLayer = LayerLocation;
        // Walls centred at x = +5.5 and -5.5 and 1 wide put their inner faces at +5 and -5; "Left"
        // is +X because the main camera faces negative Z. The top wall spans y 4.5 to 5.5.
        screen.left = Box(Obj("LeftWall", location, 5.5f, 5f, 0), 1f, 20f, 10f);
        screen.right = Box(Obj("RightWall", location, -5.5f, 5f, 0), 1f, 20f, 10f);
        screen.top = Box(Obj("TopWall", location, 0, 5f, 0), 12f, 1f, 10f);
        // The body colliders at x = +3 and -3 start disabled, so nothing collides with them until
        // ScreenColliders enables them.
        screen.bodyLeft = Box(Obj("BodyLeft", location, 3f, 1f, 0), 1f, 2f, 1f);
        screen.bodyRight = Box(Obj("BodyRight", location, -3f, 1f, 0), 1f, 2f, 1f);
        screen.bodyLeft.enabled = false;
        screen.bodyRight.enabled = false;
        return location;
    }

    private static Rigidbody Bone(string name, GameObject root, Character character, float x, float y, float sx, float sy, CharacterBone.BoneDecalSide side)
    {
        // Each bone is a kinematic body on LayerChar with a box 0.25 deep. Impacts below 100 are
        // ignored, and sparks need 150. The Tweener is added so RagdollToAnim can use one,
        // starting from the pelvis's.
        GameObject go = Obj(name, root, x, y, 0);
        go.layer = LayerChar;
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        Box(go, sx, sy, 0.25f);
        CharacterBone bone = go.AddComponent<CharacterBone>();
        bone.character = character;
        bone.minImpactForce = 100f;
        bone.powerDamage = 1f;
        bone.minImpactForcePlaySpark = 150f;
        bone.boneDecalSide = side;
        go.AddComponent<Tweener>();
        return body;
    }

    private static GameObject CharacterPrefab(GameObject prefabs, Weapon[] weapons)
    {
        GameObject root = Obj("Character", prefabs);
        root.layer = LayerChar;
        Character character = root.AddComponent<Character>();
        CharacterBone.BoneDecalSide front = CharacterBone.BoneDecalSide.BDS_BACK_FRONT, cube = CharacterBone.BoneDecalSide.BDS_CUBE_SIDE;
        // Centres and sizes stack the body: legs span y 0.05 to 0.85, pelvis 0.825 to 1.075, spine
        // 1.075 to 1.525 and head 1.55 to 1.85. The left arm is at +X, matching the camera's left.
        Rigidbody pelvis = Bone("Pelvis", root, character, 0, 0.95f, 0.35f, 0.25f, front);
        Rigidbody spine = Bone("Spine", root, character, 0, 1.3f, 0.4f, 0.45f, front);
        Rigidbody head = Bone("Head", root, character, 0, 1.7f, 0.25f, 0.3f, cube);
        Rigidbody leftArm = Bone("LeftArm", root, character, 0.35f, 1.3f, 0.15f, 0.5f, cube);
        Rigidbody rightArm = Bone("RightArm", root, character, -0.35f, 1.3f, 0.15f, 0.5f, cube);
        Rigidbody leftLeg = Bone("LeftLeg", root, character, 0.12f, 0.45f, 0.18f, 0.8f, cube);
        Rigidbody rightLeg = Bone("RightLeg", root, character, -0.12f, 0.45f, 0.18f, 0.8f, cube);
        // The ragdoll array holds all seven bones in this order, and the head is also stored on
        // its own.
        character.ragdollRigidBodies = new Rigidbody[] { pelvis, spine, head, leftArm, rightArm, leftLeg, rightLeg };
        character.bodyHead = head;
        character.layerChar = LayerChar;

        GameObject model = Obj("Model", root);
        model.AddComponent<Renderer>().material = new Material("skin");
        character.model = model;
        // The mini game target is 2 units up, above the head; the joint object sits at the pelvis
        // height of 1 and carries the Joint that dragging uses.
        character.miniGameTarget = Obj("MiniGameTarget", root, 0, 2f, 0).transform;
        GameObject jointGo = Obj("JointObject", root, 0, 1f, 0);
        JointObject joint = jointGo.AddComponent<JointObject>();
        joint.jointDrag = jointGo.AddComponent<Joint>();
        character.jointObject = joint;

        // Only idle and stretch_loop loop; all seven clips are registered on the Animation.
        AnimationClip idle = new AnimationClip("idle", 2f, true);
        AnimationClip wave = new AnimationClip("wave", 2f);
        AnimationClip stretch = new AnimationClip("stretch_start", 1f);
        AnimationClip stretchLoop = new AnimationClip("stretch_loop", 1f, true);
        AnimationClip stretchEnd = new AnimationClip("stretch_end", 1f);
        AnimationClip talk = new AnimationClip("talk", 4f);
        AnimationClip getUp = new AnimationClip("getup", 1f);
        character.idleClip = idle;
        root.AddComponent<Animation>().clips = new AnimationClip[] { idle, wave, stretch, stretchLoop, stretchEnd, talk, getUp };

        CharacterAnimation characterAnimation = root.AddComponent<CharacterAnimation>();
        // The random-animation arrays are parallel by index: 0 is wave with its sound, 1 is
        // stretch with a looping middle clip and sound plus an end clip, and 2 is talk, which
        // talkIndex points at. Null entries mean that phase has no clip or sound.
        characterAnimation.rndClips = new AnimationClip[] { wave, stretch, talk };
        characterAnimation.rndLoopClips = new AnimationClip[] { null, stretchLoop, null };
        characterAnimation.rndEndClips = new AnimationClip[] { null, stretchEnd, null };
        characterAnimation.talkIndex = 2;
        characterAnimation.audioClips = new AudioClip[] { new AudioClip("wave_sound", 1f), null, null };
        characterAnimation.audioLoopClips = new AudioClip[] { null, new AudioClip("stretch_sound", 1f), null };
        characterAnimation.audioEndClips = new AudioClip[] { null, null, null };

        CharacterAudio audio = root.AddComponent<CharacterAudio>();
        audio.wakeUpClip = new AudioClip("wake_up", 1f);
        audio.screamClips = new AudioClip[] { new AudioClip("scream_1", 0.5f), new AudioClip("scream_2", 0.5f) };
        audio.screamDieClips = new AudioClip[] { new AudioClip("scream_die", 1f) };
        audio.phrasesClips = new AudioClip[] { new AudioClip("phrase", 2f) };

        RagdollToAnim ragdollToAnim = root.AddComponent<RagdollToAnim>();
        // Getting up uses the getup clip, measured relative to the pelvis.
        ragdollToAnim.animClip = getUp;
        ragdollToAnim.firstTweener = pelvis.GetComponent<Tweener>();
        ragdollToAnim.relativeTransform = pelvis.transform;

        CharacterGenerateDecals decals = root.AddComponent<CharacterGenerateDecals>();
        decals.head = head.transform;
        decals.pelvis = pelvis.transform;
        decals.spinne = spine.transform;
        GameObject targets = Obj("DecalTargets", root);
        // Two decal targets: one on the front of the chest following the spine, one at the back of
        // the head following the head. Both hang under one holder, the only entry in
        // decalTargetParents.
        DecalTarget onChest = Obj("ChestDecal", targets, 0.05f, 1.35f, 0.13f).AddComponent<DecalTarget>();
        onChest.sideDecal = DecalSystem.SideDecal.SD_FRONT;
        onChest.target = spine.transform;
        DecalTarget onBack = Obj("BackDecal", targets, 0, 1.7f, -0.13f).AddComponent<DecalTarget>();
        onBack.sideDecal = DecalSystem.SideDecal.SD_BACK;
        onBack.target = head.transform;
        decals.decalTargetParents = new Transform[] { targets.transform };

        // The shadow sits just above the ground at y = 0.01 and follows both legs and the pelvis.
        GameObject shadowGo = Obj("Shadow", root, 0, 0.01f, 0);
        shadowGo.AddComponent<Renderer>().material = new Material("shadow");
        Shadow shadow = shadowGo.AddComponent<Shadow>();
        shadow.targetA = leftLeg.transform;
        shadow.targetB = rightLeg.transform;
        shadow.targetCenter = pelvis.transform;

        GameObject weaponGo = Obj("WeaponController", root);
        SliderController slider = weaponGo.AddComponent<SliderController>();
        // A slide counts when it covers at least 50 within 0.5 seconds.
        slider.maxTimeSlide = 0.5f;
        slider.minDistSlide = 50f;
        WeaponController weaponController = weaponGo.AddComponent<WeaponController>();
        weaponController.weapons = weapons;
        // With an empty name, no weapon is chosen at start, so Game.Screen reports weapon none
        // until one is set.
        weaponController.setActiveWeaponNameOnStart = string.Empty;
        weaponController.character = character;
        weaponController.minDistToCharacter = 0.8f;
        weaponController.sliderController = slider;
        weaponController.targetWeapon = Obj("WeaponTarget", root, 0, 1.2f, 0).transform;
        weaponController.jointObject = joint;
        weaponController.layerChar = LayerChar;
        weaponController.layerWeaponNoCollideChar = LayerWeapon;
        weaponController.layerLocation = LayerLocation;
        // Ordinary weapons keep 0.3 from the left, right and top borders; shooting weapons keep
        // 0.5.
        weaponController.marginBorderLeft = weaponController.marginBorderRight = weaponController.marginBorderTop = 0.3f;
        weaponController.marginShotWeaponBorderLeft = weaponController.marginShotWeaponBorderRight = weaponController.marginShotWeaponBorderTop = 0.5f;
        return root;
    }

    private static WeaponFall FallPrefab(string name, GameObject prefabs, bool isBuck)
    {
        GameObject go = Obj(name, prefabs);
        // Falling items are kinematic 0.2 x 0.2 x 0.5 boxes; isBuck marks the one used as the
        // buck.
        go.AddComponent<Rigidbody>().isKinematic = true;
        Box(go, 0.2f, 0.2f, 0.5f);
        go.AddComponent<WeaponFall>().isBuck = isBuck;
        return go.GetComponent<WeaponFall>();
    }

    /// <summary>
    /// A bare particle object whose active state is set by the caller.
    /// </summary>
    private static GameObject Particle(string name, GameObject parent, bool isActive)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<ParticleSystem>();
        go.SetActive(isActive);
        return go;
    }

    private static GameObject CoreGui(GameObject prefabs)
    {
        // The GUI root stands at (1000, 1000), far from the game view, so touches on the view
        // never reach a button. Its layer is set after creation so that every child made below
        // inherits LayerUI.
        GameObject gui = Obj("CoreGui", prefabs, 1000f, 1000f, 0);
        gui.layer = LayerUI;
        GameObject uiCamera = Obj("UICamera", gui, 0, 100f, -10f);
        uiCamera.tag = "UICamera";
        Camera uiCam = uiCamera.AddComponent<Camera>();
        // An orthographic UI camera of size 1 that renders only the UI layer.
        uiCam.orthographic = true;
        uiCam.orthographicSize = 1f;
        uiCam.cullingMask = 1 << LayerUI;
        uiCamera.AddComponent<UICamera>();

        // Controller objects are made first, empty, so the buttons below can name them as message
        // targets before their components are attached.
        GameObject briefingGo = Obj("BriefingController", gui);
        GameObject inputGo = Obj("InputController", gui);
        GameObject gameGo = Obj("GameController", gui);
        GameObject storeGo = Obj("StoreController", gui);
        GameObject ragdollGo = Obj("RagdollMiniGame", gui);
        GameObject panelGo = Obj("MiniGamePanel", gui);
        GameObject popupGo = Obj("PopupWindow", gui);
        GameObject popupMiniGo = Obj("PopupWindowMiniGame", gui);

        Obj("SaveController", gui).AddComponent<SaveController>();
        Obj("ChartboostController", gui).AddComponent<ChartboostController>();
        Obj("MoceanController", gui).AddComponent<MoceanController>().uiCamera = uiCam;
        Obj("FlurryController", gui).AddComponent<FlurryController>();
        Obj("AudioSystem", gui).AddComponent<AudioSystem>();
        // The decal template goes under the inactive Prefabs holder, not the GUI, and the decal
        // system gets a reference to it.
        GameObject decalPrefab = Obj("Decal", prefabs);
        decalPrefab.AddComponent<Renderer>().material = new Material("wound");
        Obj("DecalSystem", gui).AddComponent<DecalSystem>().decalPrefab = decalPrefab;
        // Three spark emitters start inactive; the manager keeps them in this order.
        GameObject emitterGo = Obj("EmitterManager", gui);
        emitterGo.AddComponent<EmitterManager>().emitters = new ParticleSystem[] {
            Particle("Spark1", emitterGo, false).particleSystem, Particle("Spark2", emitterGo, false).particleSystem, Particle("Spark3", emitterGo, false).particleSystem };

        // The top bar.
        GameObject shopButton = Button("ShopButton", gui, storeGo, "OnPushedShop");
        // The money bar is a button with no messages; it starts at 100 money and shows it on its
        // label. The heart button sends OnPushHeartButton to the ragdoll mini game and starts with
        // 3 hearts.
        GameObject moneyGo = Button("MoneyBar", gui);
        MoneyBar moneyBar = moneyGo.AddComponent<MoneyBar>();
        moneyBar.label = Label("MoneyLabel", moneyGo);
        moneyBar.startMoney = 100;
        GameObject soundButton = Button("SoundButton", gui);
        soundButton.AddComponent<GuiSoundButton>();
        GameObject heartGo = Button("HeartButton", gui, ragdollGo, "OnPushHeartButton");
        HeartButton heartButton = heartGo.AddComponent<HeartButton>();
        heartButton.label = Label("HeartLabel", heartGo);
        heartButton.sprite = heartGo.GetComponent<UISprite>();
        heartButton.enabledSprite = "heart";
        heartButton.disabledSprite = "heart_disabled";
        heartButton.startHearts = 3;
        GameObject moreApps = Button("MoreAppsButton", gui, inputGo, "MoreApps");
        GameObject panelButton = Button("MiniGamePanelButton", gui, panelGo, "OnPressed");
        UILabel timerLabel = Label("TimerLabel", gui);

        // The store.
        GameObject storeWindow = Obj("Store", gui);
        // Tab buttons and pages are matched by index. The first page of each tab set is made
        // active and the others start inactive, so the weapons page and its stuck page show first.
        GameObject closeStore = Button("CloseStoreButton", storeWindow, storeGo, "OnPushedCloseStore");
        GameObject mainTabsGo = Obj("MainTabs", storeWindow);
        GuiTabController mainTabs = mainTabsGo.AddComponent<GuiTabController>();
        mainTabs.tabButtons = new GameObject[] { Button("WeaponsButton", storeWindow, mainTabsGo, "OnTabPressed"), Button("MoneyButton", storeWindow, mainTabsGo, "OnTabPressed"), Button("HeartsButton", storeWindow, mainTabsGo, "OnTabPressed") };
        GameObject weaponsPage = Obj("WeaponsPage", storeWindow);
        GameObject heartsPage = Window("HeartsPage", storeWindow);
        mainTabs.pages = new GameObject[] { weaponsPage, Window("MoneyPage", storeWindow), heartsPage };
        GameObject weaponTabsGo = Obj("WeaponTabs", weaponsPage);
        GuiTabController weaponTabs = weaponTabsGo.AddComponent<GuiTabController>();
        weaponTabs.tabButtons = new GameObject[] { Button("StuckButton", weaponsPage, weaponTabsGo, "OnTabPressed"), Button("BounceButton", weaponsPage, weaponTabsGo, "OnTabPressed"), Button("ShootButton", weaponsPage, weaponTabsGo, "OnTabPressed") };
        GameObject stuckPage = Obj("StuckPage", weaponsPage), bouncePage = Window("BouncePage", weaponsPage), shootPage = Window("ShootPage", weaponsPage);
        weaponTabs.pages = new GameObject[] { stuckPage, bouncePage, shootPage };
        UIDraggablePanel stuckDraggable = stuckPage.AddComponent<UIDraggablePanel>();
        // The knife costs 50 and is not owned; the brick is free and already owned; the pistol
        // costs 300.
        GuiWeaponButton knifeButton = WeaponButton("KnifeButton", stuckPage, "knife", 50, false);
        GuiWeaponButton brickButton = WeaponButton("BrickButton", bouncePage, "brick", 0, true);
        GuiWeaponButton pistolButton = WeaponButton("PistolButton", shootPage, "pistol", 300, false);
        // Heart packs: 3 hearts for 30, 10 hearts for 80.
        GameObject hearts3 = HeartPack("Hearts3Button", heartsPage, 30, 3);
        GameObject hearts10 = HeartPack("Hearts10Button", heartsPage, 80, 10);
        StoreController store = storeGo.AddComponent<StoreController>();
        store.storeWindow = storeWindow;
        store.mainTabController = mainTabs;
        store.weaponTabController = weaponTabs;
        // These twelve colliders are every clickable part of the store; the top bar's shop, money
        // and sound colliders are listed separately.
        store.storeColliders = new Collider[] { closeStore.collider, mainTabs.tabButtons[0].collider, mainTabs.tabButtons[1].collider, mainTabs.tabButtons[2].collider,
            weaponTabs.tabButtons[0].collider, weaponTabs.tabButtons[1].collider, weaponTabs.tabButtons[2].collider,
            knifeButton.collider, brickButton.collider, pistolButton.collider, hearts3.collider, hearts10.collider };
        store.topButtonColliders = new Collider[] { shopButton.collider, moneyGo.collider, soundButton.collider };

        // The pop-up window, one object for the three types: quit, need money, money.
        GuiPopupWindow popup = popupGo.AddComponent<GuiPopupWindow>();
        // One pop-up serves three types, indexed 0 quit, 1 need money, 2 money; the left buttons,
        // right buttons and message images all follow that order.
        popup.leftButtons = new UIImageButton[] {
            Button("QuitLeftButton", popupGo, popupGo, "OnPushedLeftButton").GetComponent<UIImageButton>(),
            Button("NeedMoneyLeftButton", popupGo, popupGo, "OnPushedLeftButton").GetComponent<UIImageButton>(),
            Button("MoneyLeftButton", popupGo, popupGo, "OnPushedLeftButton").GetComponent<UIImageButton>() };
        popup.rightButtons = new UIImageButton[] {
            Button("QuitRightButton", popupGo, popupGo, "OnPushedRightButton").GetComponent<UIImageButton>(),
            Button("NeedMoneyRightButton", popupGo, popupGo, "OnPushedRightButton").GetComponent<UIImageButton>(),
            Button("MoneyRightButton", popupGo, popupGo, "OnPushedRightButton").GetComponent<UIImageButton>() };
        popup.messageImages = new UISprite[] { MessageImage("QuitMessage", popupGo), MessageImage("NeedMoneyMessage", popupGo), MessageImage("MoneyMessage", popupGo) };
        Button("PopupCloseButton", popupGo, popupGo, "OnPushedClose");

        // The mini game's windows.
        GuiPopupWindowMiniGame popupMini = popupMiniGo.AddComponent<GuiPopupWindowMiniGame>();
        // The mini-game pop-up has its own collider, and the two pop-ups hold references to each
        // other.
        Box(popupMiniGo, 0.1f, 0.1f, 0.1f);
        popupMini.guiPopupWindow = popup;
        popup.popupWindowMiniGame = popupMini;
        GameObject windowBack = Obj("MiniGameWindowBack", popupMiniGo);
        popupMini.basicObjects = new GameObject[] { windowBack };
        popupMini.closeButton = Button("MiniGameCloseButton", windowBack, popupMiniGo, "CloseWindowWithDelay");
        GameObject startWindow = Obj("StartWindow", popupMiniGo), exitWindow = Obj("ExitWindow", popupMiniGo);
        GameObject resultWindow = Obj("ResultWindow", popupMiniGo), needHeartsWindow = Obj("NeedHeartsWindow", popupMiniGo);
        // The window names, objects and close-button flags are parallel by index: start, exit,
        // result, need hearts. Only the result window hides the close button. All four are created
        // active.
        popupMini.typeWindowNames = new string[] { "ragdoll_start", "ragdoll_exit", "ragdoll_result", "ragdoll_needhearts" };
        popupMini.associatedObject = new GameObject[] { startWindow, exitWindow, resultWindow, needHeartsWindow };
        popupMini.showCloseButton = new bool[] { true, true, false, true };
        Button("PlayButton", startWindow, popupMiniGo, "OnPushedPlay");
        Button("ExitButton", exitWindow, popupMiniGo, "OnPushedExit");
        Button("ContinueButton", exitWindow, popupMiniGo, "CloseWindowWithDelay");
        Button("RestartButton", resultWindow, ragdollGo, "OnPushRestart");
        Button("ResultExitButton", resultWindow, popupMiniGo, "OnPushedExit");
        Button("NeedHeartsOkButton", needHeartsWindow, ragdollGo, "OnNeedHeartsPushOk");

        // The ragdoll mini game.
        GameObject hud = Window("MiniGameHud", gui);
        // Assigning name on the component renames its object, so from here on it is found as
        // "ragdoll", not "RagdollMiniGame".
        RagdollMiniGameController ragdoll = ragdollGo.AddComponent<RagdollMiniGameController>();
        ragdoll.name = "ragdoll";
        ragdoll.popupWindowMiniGame = popupMini;
        ragdoll.popupWindowMessage = popup;
        // The score starts at "0"; the other labels stay empty until the controller fills them.
        ragdoll.scoreLabel = Label("ScoreLabel", hud, "0");
        ragdoll.highscoreLabel = Label("HighscoreLabel", startWindow);
        ragdoll.startCountLabel = Label("StartCountLabel", hud);
        ragdoll.resultScore = Label("ResultScoreLabel", resultWindow);
        ragdoll.resultMoney = Label("ResultMoneyLabel", resultWindow);
        ragdoll.heartSlider = Obj("HeartSlider", hud).AddComponent<UISlider>();
        ragdoll.guiShowObjects = new GameObject[] { hud };
        Button("MiniGameExitButton", hud, ragdollGo, "ShowWindowExit");
        ragdoll.headMass = 3f;
        ragdoll.characterMiniGameMaterial = new Material("minigame");
        // Knife and brick fall as plain items; the buck is the one falling template with isBuck
        // set.
        ragdoll.weapons = new WeaponFall[] { FallPrefab("FallKnife", prefabs, false), FallPrefab("FallBrick", prefabs, false) };
        ragdoll.buck = FallPrefab("Buck", prefabs, true);
        ragdoll.groundParticle = Particle("GroundParticle", prefabs, false);
        ragdoll.buckParticle = Particle("BuckParticle", prefabs, false);

        // The mini-game panel.
        GameObject panelRoot = Obj("PanelRoot", panelGo);
        // The panel slides in from 0.5 below its place over 0.3 seconds once the tween is enabled.
        TweenPosition panelTween = panelRoot.AddComponent<TweenPosition>();
        panelTween.from = new Vector3(0, -0.5f, 0);
        panelTween.duration = 0.3f;
        panelTween.enabled = false;
        GameObject background = Obj("PanelBackground", panelRoot);
        Box(background, 0.1f, 0.1f, 0.1f);
        GameObject draggable = Obj("PanelDraggable", panelRoot);
        draggable.AddComponent<SpringPanel>();
        // The open mini-game button sends two messages: OnPuchMiniGame to the briefing controller
        // and ShowWindowStart to the ragdoll controller.
        GameObject ragdollButton = Button("RagdollMiniGameButton", draggable, briefingGo, "OnPuchMiniGame", ragdollGo, "ShowWindowStart");
        ragdollButton.AddComponent<GuiMiniGameButton>().isClosed = false;
        // The second button only gets closed-state sprite names, and the panel lists both buttons
        // in this order.
        GameObject closedButton = Button("ClosedMiniGameButton", draggable);
        GuiMiniGameButton closedGame = closedButton.AddComponent<GuiMiniGameButton>();
        closedGame.normalSpriteCloseName = "minigame_closed";
        closedGame.pressedSpriteCloseName = "minigame_closed_pressed";
        GuiMiniGamePanelController panel = panelGo.AddComponent<GuiMiniGamePanelController>();
        panel.containObjects = new GameObject[] { ragdollButton, closedButton };
        panel.rootPanel = panelRoot;
        panel.background = background.AddComponent<UISprite>();
        panel.draggablePanel = draggable.AddComponent<UIDraggablePanel>();
        panel.leftButton = Button("PanelLeftButton", panelRoot).GetComponent<UIImageButton>();
        panel.rightButton = Button("PanelRightButton", panelRoot).GetComponent<UIImageButton>();

        // The game controller and the back screen it fades through.
        GameObject backScreen = Window("BackScreen", gui);
        // The back screen fades from transparent to opaque black over 0.3 seconds and reports to
        // the game controller's object; it starts inactive with its tween disabled.
        backScreen.AddComponent<UISprite>();
        TweenColor backTween = backScreen.AddComponent<TweenColor>();
        backTween.from = new Color(0, 0, 0, 0);
        backTween.to = new Color(0, 0, 0, 1);
        backTween.duration = 0.3f;
        backTween.eventReceiver = gameGo;
        backTween.enabled = false;
        GameController game = gameGo.AddComponent<GameController>();
        game.backScreenTweenColor = backTween;
        game.popupWinodwMiniGame = popupMini;
        // The panel button and the more-apps button are listed in the same order in both arrays,
        // collider and sprite.
        game.kickGameGUIColliders = new Collider[] { panelButton.collider, moreApps.collider };
        game.kickGameGUIWidgets = new UIWidget[] { panelButton.GetComponent<UISprite>(), moreApps.GetComponent<UISprite>() };

        InputController input = inputGo.AddComponent<InputController>();
        input.guiPopupWindow = popup;
        input.guiPopupWindowMiniGame = popupMini;
        // Input handling starts disabled.
        input.enabled = false;

        // The tutorial's steps.
        BriefingController briefing = briefingGo.AddComponent<BriefingController>();
        // Each step becomes an inactive window Brief0 to Brief6 with its text as a label, matching
        // the names Game.Screen checks.
        string[] steps = { "TOUCH THE SCREEN", "PRESS THE SHOP BUTTON", "BUY THE KNIFE", "HIT THE CHARACTER", "PRESS THE HEART", "TAP THE SCREEN", "OPEN THE RAGDOLL MINI GAME" };
        briefing.brifings = new GameObject[steps.Length];
        for (int i = 0; i < steps.Length; i++)
        {
            briefing.brifings[i] = Window("Brief" + i, gui);
            Label("BriefLabel" + i, briefing.brifings[i], steps[i]);
        }
        // The attack counter belongs to step 3, the hitting step.
        briefing.attackCountLabel = Label("AttackCountLabel", briefing.brifings[3], "ATTACK 0 / 3");
        briefing.guiMiniGamePanelController = panel;
        // These seven colliders are the store's clickable parts other than the weapons tab, the
        // stuck tab, the knife and the two heart packs.
        briefing.storeColliderDisabled = new Collider[] { closeStore.collider, mainTabs.tabButtons[1].collider, mainTabs.tabButtons[2].collider,
            weaponTabs.tabButtons[1].collider, weaponTabs.tabButtons[2].collider, brickButton.collider, pistolButton.collider };
        briefing.stuckWeaponDraggablePanel = stuckDraggable;
        briefing.shopButton = shopButton.GetComponent<UIImageButton>();
        briefing.buttonForBuyInBrief = knifeButton;
        briefing.labelTimer = timerLabel;

        // The pop-up is switched off only after its buttons and component are wired, so it starts
        // hidden.
        popupGo.SetActive(false);
        return gui;
    }

    private static GuiWeaponButton WeaponButton(string name, GameObject page, string weaponName, int price, bool isBought)
    {
        // Weapon buttons are plain buttons with no messages, carrying weapon name, price and owned
        // flag.
        GuiWeaponButton button = Button(name, page).AddComponent<GuiWeaponButton>();
        button.weaponName = weaponName;
        button.price = price;
        button.isBought = isBought;
        return button;
    }

    private static GameObject HeartPack(string name, GameObject page, int price, int heartCount)
    {
        GameObject button = Button(name, page);
        // The pack button carries its price and the number of hearts it adds.
        GuiBayHeartButton pack = button.AddComponent<GuiBayHeartButton>();
        pack.price = price;
        pack.heartCount = heartCount;
        return button;
    }

    private static UISprite MessageImage(string name, GameObject parent)
    {
        // The message image's sprite shares the object's name.
        UISprite sprite = Obj(name, parent).AddComponent<UISprite>();
        sprite.spriteName = name;
        return sprite;
    }
}
