/*
 * Builds the two scenes in code as builder functions, which Host runs when SceneManager loads a
 * scene by that name. "init" holds Init and an Admob with its unit ids and switches. "game" holds
 * the sound manager, the light, one GameCore object carrying every game script, the player with
 * its camera, the canvas with panels and buttons, the aim cubes, and the world and object prefabs.
 * Scripts are wired together by setting their public fields and by adding their methods as click
 * listeners. Host holds back Awake until a builder has returned, so these fields are set before
 * any script wakes.
 */
using System.Collections.Generic;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene data that Unity keeps in scene files, made in code: scene "init" and scene "game", with the
/// fields that the scenes set and the prefabs. Art is a blank placeholder: cube meshes.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Application.productName = "Sandbox";
        Application.identifier = "com.example.sandbox";
        // The keys are the names passed to SceneManager.LoadScene: Program loads "init" first.
        Host.scenes["init"] = BuildInit;
        Host.scenes["game"] = BuildGame;
    }

    static void BuildInit()
    {
        new GameObject("Init").AddComponent<Init>();
        Admob admob = new GameObject("Admob").AddComponent<Admob>();
        admob.ad_banner_id = "banner-unit";
        admob.ad_interstitial_id = "interstitial-unit";
        admob.ad_video_id = "video-unit";
        // All three ad kinds are switched on together by one chained assignment.
        admob.use_banners = admob.use_interstitials = admob.use_video = true;
    }

    static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        // Because worldPositionStays is false, the child keeps its local position and rotation and
        // so starts at its parent's origin.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Cube(string name, Transform parent, bool solid)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = name;
        // Only solid cubes keep their BoxCollider enabled. Of the cubes built here, only the crate
        // is solid; the aim cubes, the mesh source and the car are not.
        go.GetComponent<BoxCollider>().enabled = solid;
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Button(string name, GameObject panel, params UnityEngine.Events.UnityAction[] handlers)
    {
        // Each button is a child of its panel, so click finds it and Screen lists it only while
        // that panel is active.
        GameObject go = Child(name, panel.transform);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        // Listeners run in the order given: btn_load loads the saved data first and switches to
        // pnl_running second.
        foreach (UnityEngine.Events.UnityAction handler in handlers) button.onClick.AddListener(handler);
        return go;
    }

    static void BuildGame()
    {
        // Sound first, so that its list of sources is made before any script plays one.
        SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        Child("click", sound.transform).AddComponent<AudioSource>();
        Child("music", sound.transform).AddComponent<AudioSource>();
        sound.sound_on = new Sprite { name = "sound_on" };
        sound.sound_off = new Sprite { name = "sound_off" };
        sound.music_on = new Sprite { name = "music_on" };
        sound.music_off = new Sprite { name = "music_off" };

        Light light = new GameObject("Light").AddComponent<Light>();
        light.shadows = LightShadows.Hard;

        GameObject core = new GameObject("GameCore");
        GameCore game = core.AddComponent<GameCore>();
        AddDelCubes adc = core.AddComponent<AddDelCubes>();
        Saves saves = core.AddComponent<Saves>();
        Structures structures = core.AddComponent<Structures>();
        ObjectManager objects = core.AddComponent<ObjectManager>();
        SingleBlocks single = core.AddComponent<SingleBlocks>();
        ChunkManager chunks = core.AddComponent<ChunkManager>();
        Options options = core.AddComponent<Options>();
        Rating rating = core.AddComponent<Rating>();
        MyBuilder builder = core.AddComponent<MyBuilder>();
        AdFiring ads = core.AddComponent<AdFiring>();
        core.AddComponent<Screenshots>();

        GameObject player = new GameObject("Player");
        // With flat_center_height at its default of 30, the player starts at (8, 33, 8), three
        // units above the flat centre.
        player.transform.position = new Vector3(8, game.flat_center_height + 3, 8);
        // FPController requires a CharacterController, and AddComponent adds that first.
        FPController fp = player.AddComponent<FPController>();
        GameObject eye = Child("Main Camera", player.transform);
        eye.tag = "MainCamera";
        eye.transform.localPosition = new Vector3(0, 0.8f, 0);
        eye.AddComponent<Camera>();
        fp.camera_transform = eye.transform;
        game.player = player;

        // The canvas: panels, buttons, message, crosshair and touch area.
        GameObject canvas = new GameObject("Canvas");
        ManageUI ui = canvas.AddComponent<ManageUI>();
        GameObject start = Child("pnl_start", canvas.transform);
        GameObject running = Child("pnl_running", canvas.transform);
        GameObject rate = Child("pnl_rate", canvas.transform);
        // pnl_running and pnl_rate start hidden, so their buttons cannot be clicked until SetPanel
        // shows them.
        running.SetActive(false);
        rate.SetActive(false);
        // SetPanel picks a panel from this array by object name, so the names given above are the
        // ones its callers must pass.
        ui.panels = new[] { start, running, rate };

        // The load button is both stored in saves.load_buttons and wired to its two listeners.
        saves.load_buttons = new[] { Button("btn_load", start, saves.LoadData, () => ui.SetPanel("pnl_running")) };
        Button("btn_play", start, () => ui.SetPanel("pnl_running"));
        Button("btn_structure", start, structures.AddStructure);

        Button("btn_add", running, adc.AddCube);
        Button("btn_delete", running, adc.DelCube);
        Button("btn_rotate", running, adc.RotateCube);
        Button("btn_crate", running, () => adc.AddItem(1));
        Button("btn_villager", running, () => adc.AddItemNPC(2));
        Button("btn_car", running, () => adc.AddItemNPC(3));
        adc.btn_push = Button("btn_push", running, adc.AddForce);
        adc.btn_talk = Button("btn_talk", running, adc.Talk);
        adc.btn_get_in_car = Button("btn_get_in_car", running, adc.GetInCar);
        adc.btn_get_out_car = Button("btn_get_out_car", running, adc.GetOutCar);
        Button("btn_save", running, () => saves.SaveData(Application.persistentDataPath));
        Button("btn_edit", running, builder.ToggleEditMode);
        Button("btn_build", running, builder.Step);
        Button("btn_rate", running, rating.ShowDialog);
        Button("btn_ad", running, ads.ShowInterstitial);
        // Admob.instance is read when the button is clicked, not when the scene is built.
        Button("btn_video", running, () => Admob.instance.ShowVideo());
        sound.sound_button = Button("btn_sound", running, sound.ToggleSound);
        sound.music_button = Button("btn_music", running, sound.ToggleMusic);
        options.light = light;
        // The lights button gets two listeners because AddListener appends: ToggleShadows runs
        // first, then Swap. The label starts at text_1, "shadows: on", to match the
        // LightShadows.Hard set on the light above.
        options.button_lights = Button("btn_lights", running, options.ToggleShadows);
        SteeringButtonToggleText toggle = options.button_lights.AddComponent<SteeringButtonToggleText>();
        toggle.label = Child("Text", options.button_lights.transform).AddComponent<Text>();
        toggle.label.text = toggle.text_1 = "shadows: on";
        toggle.text_2 = "shadows: off";
        options.button_lights.GetComponent<Button>().onClick.AddListener(toggle.Swap);

        Button("btn_rate_now", rate, rating.Rate);
        Button("btn_close", rate, rating.CloseDialog);
        Button("btn_privacy", rate, rating.PrivacyPolicyLink);
        Button("btn_more_games", rate, rating.MoreGamesLink);
        Button("btn_site", rate, () => rating.GoURL("https://example.com/"));

        game.message_text = Child("txt_message", canvas.transform).AddComponent<Text>();
        adc.img_crosshair = Child("img_crosshair", canvas.transform).AddComponent<RectTransform>();
        // The crosshair is placed at the middle of the screen in pixels.
        adc.img_crosshair.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Child("touch_area", canvas.transform).AddComponent<TouchArea>();
        adc.ray_length = 8;
        adc.add_distance = 1.5f;
        adc.force = 300;

        // The builder's cursor and corner cubes.
        AimCursor cursor = new GameObject("AimCursor").AddComponent<AimCursor>();
        cursor.aim_object = Cube("aim", null, false).transform;
        cursor.adjust = new Vector3(0.5f, 0.5f, 0.5f);
        // The builder's Step moves aim1_cube and aim2_cube to this same aim transform's position.
        builder.aim_object = cursor.aim_object;
        builder.aim1_cube = Cube("aim1", null, false).transform;
        builder.aim1_cube.gameObject.AddComponent<AimCube>();
        builder.aim2_cube = Cube("aim2", null, false).transform;
        builder.aim2_cube.gameObject.AddComponent<AimCube>();

        // The world: chunk prefab, chunk manager, single block meshes and the structure file.
        GameObject chunk = new GameObject("chunk") { tag = "Chunk" };
        Chunk chunk_script = chunk.AddComponent<Chunk>();
        chunk.AddComponent<MeshFilter>();
        chunk.AddComponent<MeshCollider>();
        chunk_script.water = Child("water", chunk.transform);
        chunk_script.other_transparent = Child("other_transparent", chunk.transform);
        foreach (GameObject part in new[] { chunk_script.water, chunk_script.other_transparent })
        {
            part.tag = "ChunkTransparent";
            part.AddComponent<MeshFilter>();
        }
        // MakePrefab takes the template and its children out of the scene before the builder
        // returns. It therefore never gets Awake or Update and is not counted; only the clones
        // made by Instantiate are.
        chunks.chunk_prefab = Host.MakePrefab(chunk);
        chunks.player = player;
        chunks.chunks_transform = new GameObject("Chunks").transform;
        chunks.chunks_by_chunks = 5;
        chunks.chunk_draw_distance = 2;
        chunks.spawn_pace_secs = 0.1f;

        // The mesh is shared: all four entries of single.meshes are the same Mesh object.
        Mesh cube = Host.MakePrefab(Cube("cube", null, false)).GetComponent<MeshFilter>().mesh;
        single.meshes = new List<Mesh> { cube, cube, cube, cube };
        // house.txt is read from the program's base directory while the game scene is built, so
        // the file must be there at that moment.
        structures.qef_u_data_file = new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "house.txt")));
        structures.x_off = 2;
        structures.z_off = 2;

        // The objects: a pushable crate, a villager and a car.
        GameObject crate = Cube("crate", null, true);
        crate.AddComponent<StandaloneObject>();
        // The crate is the one solid object, and its Rigidbody has a drag of 2.
        crate.AddComponent<Rigidbody>().drag = 2;

        GameObject villager = new GameObject("villager");
        // The villager and the car are marked npc, and the crate is not. The villager has no mesh
        // of its own, only a model child with an Animator.
        villager.AddComponent<StandaloneObject>().npc = true;
        villager.AddComponent<Talk>().sayings = new List<string> { "Hello!", "Nice weather today.", "Mind the water." };
        villager.AddComponent<Wander>();
        villager.AddComponent<Rigidbody>();
        Child("model", villager.transform).AddComponent<Animator>();

        GameObject car = Cube("car", null, false);
        car.AddComponent<StandaloneObject>().npc = true;
        // drive_position is a child of the car, so it moves with the car.
        car.AddComponent<Vehicle>().drive_position = Child("drive_position", car.transform).transform;
        car.AddComponent<Wander>().speed = 2;
        car.AddComponent<Rigidbody>();
        Child("model", car.transform).AddComponent<Animator>();

        // The prefabs are listed in the order crate, villager, car. Each one is taken out of the
        // scene with its children.
        objects.standalone_objects = new List<GameObject> { Host.MakePrefab(crate), Host.MakePrefab(villager), Host.MakePrefab(car) };
        objects.objects_limit = 20;
    }
}
