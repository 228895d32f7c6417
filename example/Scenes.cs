// The host's part (see README): MenuScene and MainScene built in code, as the engine's scene files would hold them,
// with the game's scripts attached and their fields wired. Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside Engine.LoadScene after the previous scene's objects are cleared, and
/// the components of the objects it makes are started in that same call, before the first frame.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("MenuScene", MenuScene);
        Engine.RegisterScene("MainScene", MainScene);
    }

    /// <summary>
    /// The GameObject constructor puts the object in the scene's list, so it stays live until it is
    /// handed to Engine.Prefab. Parenting keeps the world position, which is still zero here. A
    /// child made under a parent at (10, 1.5, 0) therefore gets local position (-10, -1.5, 0) and
    /// stays at the origin.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var made = new GameObject(name, components);
        made.transform.parent = parent;
        return made;
    }

    /// <summary>
    /// An inactive object and everything under it fail activeInHierarchy. Program.Screen does not
    /// list them, GameObject.Find misses them, and their components do not start until the object
    /// is set active.
    /// </summary>
    static GameObject Hidden(string name, Transform parent)
    {
        var made = Make(name, parent);
        made.SetActive(false);
        return made;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The clip is mono at 44100 samples a second, so 120 seconds gives 5,292,000 samples and 0
    /// seconds gives an empty clip.
    /// </summary>
    static AudioSource Sound(string name, float seconds, bool loop = false, float volume = 1, bool playOnAwake = true, Transform parent = null)
    {
        var audio = Make(name, parent).AddComponent<AudioSource>();
        audio.clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        audio.loop = loop;
        audio.volume = volume;
        audio.playOnAwake = playOnAwake;
        return audio;
    }

    static GameObject Box(string name, string tag, Vector3 position, Vector3 scale, bool trigger = false)
    {
        var box = Make(name, null, typeof(Collider));
        box.tag = tag;
        box.transform.position = position;
        box.transform.localScale = scale;
        box.GetComponent<Collider>().isTrigger = trigger;
        return box;
    }

    static void MenuScene()
    {
        // The root must be named Canvas: Program.Screen finds it by that name and lists only what
        // lies under it, so the menu manager, made outside it, never shows.
        var canvas = Make("Canvas").transform;
        var manager = Make("Menu manager").AddComponent<MenuManager>();
        var best = Label("Best score", canvas);
        var menu = Make("Menu window", canvas);
        var profil = Hidden("Profile window", canvas);
        var scores = Hidden("High scores window", canvas);
        manager.GameCanvas = new List<GameObject> { menu, profil, Hidden("Window 2", canvas), scores };
        // The best score label sits on the canvas itself, so it stays on screen whichever window
        // is shown, while the other two labels hide with the menu window.
        manager.GameText = new List<Text> { best, Label("Profile", menu.transform), Label("Name", menu.transform) };
        manager.backProfilButton = Make("Back button", profil.transform);
        manager.profilInputField = Make("Name field", profil.transform).AddComponent<InputField>();
        manager.warningNamePanel = Hidden("No name warning", profil.transform);
        manager.warningDataPanel = Hidden("Data warning", profil.transform);
        manager.contentScroll = Make("Scores", scores.transform, typeof(RectTransform));
        var row = Make("Score row", null, typeof(RectTransform));
        foreach (var column in new[] { "Rank", "Player", "Value" }) Label(column, row.transform);
        // Engine.Prefab takes the row and its three column labels out of the scene, so they are
        // neither listed nor started; only copies made from it with Instantiate appear.
        manager.windowsScore = Engine.Prefab(row);
        manager.offSet = 10;
        // This is a silent source with an empty clip, set not to play when the scene starts; the
        // clip on the next line is half a second, 22050 samples at 44100 a second.
        manager._audio = Sound("Start sound", 0, playOnAwake: false, parent: manager.transform);
        manager._audioClip = AudioClip.Create("Start sound", 22050, 1, 44100, false);
    }

    static void MainScene()
    {
        var canvas = Make("Canvas").transform;
        var camera = Make("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
        camera.transform.position = new Vector3(0, 50, 0);

        var score = Make("ScoreManager", null, typeof(Animator)).AddComponent<ScoreManagerScript>();
        score.scoreText = Label("Score", canvas, "Score = 0");
        score.DollarFX = Hidden("Dollar FX", canvas);
        score.scoreAnimator = score.GetComponent<Animator>();
        var music = Make("Music manager").AddComponent<MusiqueManagerScript>();
        // Prefab takes each music source out of the scene, so it is not started when the scene
        // loads.
        music.calmMusic = Engine.Prefab(Sound("Calm music", 120, loop: true));
        music.ChaosMusic = Engine.Prefab(Sound("Chaos music", 120, loop: true));
        score.musiqueManager = music.gameObject;
        var ambiance = Make("Ambiance manager").AddComponent<AmbianceManagerScript>();
        ComplexAudioSource Ambient(string name, float seconds, bool loop = true) =>
            new ComplexAudioSource(Engine.Prefab(Sound(name, seconds, loop, volume: 0)), 0.3f, 0.05f);
        ambiance.NatureAudio = Ambient("Nature", 60);
        ambiance.TownCalmAudio = Ambient("Calm town", 60);
        ambiance.TownPanicAudio = Ambient("Panic town", 60);
        ambiance.TownScreamAudio = Ambient("Screams", 60);
        ambiance.AmbulanceAudio = Ambient("Ambulance", 30);
        ambiance.ScreamAudio = Ambient("Wilhelm scream", 1, false);
        ambiance.PlaneAudio = Ambient("Plane", 30);

        // Image is added through the constructor so that buttonImage can be found; the button
        // starts on the same sprite instance that is stored in soundOn.
        var sound = Make("Sound button", canvas, typeof(Image)).AddComponent<StopSoundScript>();
        sound.buttonImage = sound.GetComponent<Image>();
        sound.buttonImage.sprite = sound.soundOn = new Sprite();
        sound.soundOff = new Sprite();

        var ground = Box("Ground", "Untagged", new Vector3(0, -1, 0), new Vector3(200, 1, 200));
        // The ground is the only object in this scene on layer 8, the bit 256 in the mask that
        // Program.Down passes to Physics.Raycast.
        ground.layer = 8;
        var sol = ground.AddComponent<SolManagerScript>();
        sol.camera = camera;
        sol.AmbianceManager = ambiance.gameObject;
        sol.MusicManager = music.gameObject;
        sol._scoreScript = score;
        sol.numberOfClickFireWave = 3;
        sol.timeBetweenGroundWave = 1;
        sol.maxTime = 60;
        sol.MusiqueDouce = Sound("Soft music", 120, loop: true, playOnAwake: false);
        sol.Jackpot = Sound("Jackpot", 2, playOnAwake: false);
        // The start panel is shown at load, while the pause and end panels are hidden; the end
        // score label, inside the end panel, shows only with it.
        sol.startGamePanel = Make("Start panel", canvas);
        sol.pauseGamePanel = Hidden("Pause panel", canvas);
        sol.endGamePanel = Hidden("End panel", canvas);
        // The starting text shows the 60 seconds of maxTime as one minute.
        sol.timeText = Label("Time", canvas, "01 : 00");
        sol.endScoreTextUI = Label("End score", sol.endGamePanel.transform);

        var groundWave = Box("Ground wave", "Ground", Vector3.zero, Vector3.one, trigger: true).AddComponent<GroundWaveScript>();
        groundWave.force = 5;
        groundWave.speed = 0.5f;
        var earthquake = Make("Earthquake").AddComponent<EarthquakeScript>();
        // The ground wave is a separate prefab, not a child of the earthquake. Instantiate's
        // mapping leaves such references as they are, so every copy of the earthquake points at
        // this same ground wave prefab.
        earthquake.GroundWave = Engine.Prefab(groundWave.gameObject);
        sol.Earthquake = Engine.Prefab(earthquake.gameObject);

        var fire = Box("Fire wave", "Fire", Vector3.zero, new Vector3(12, 2, 12), trigger: true);
        fire.AddComponent<Renderer>();
        var fireWave = fire.AddComponent<FireWaveScript>();
        // _collider points at the fire's own collider, so the field mapping gives each copy its
        // own collider. The FX and audio fields point at separate prefabs and are shared by all
        // copies.
        fireWave._collider = fire.GetComponent<Collider>();
        fireWave._collider.enabled = false;
        fireWave.lifetime = 1;
        fireWave.puissance = 100;
        fireWave.FireWaveVFX = Engine.Prefab(Make("Fire FX", null, typeof(ParticleSystem)));
        fireWave.FireDingVFX = Engine.Prefab(Make("Smoke FX", null, typeof(ParticleSystem)));
        fireWave.FireWaveAudio = Engine.Prefab(Sound("Fire wave sound", 10, loop: true, playOnAwake: false));
        fireWave.FireDingAudio = Engine.Prefab(Sound("Fire ding", 1, playOnAwake: false));
        sol.WaveFeu = Engine.Prefab(fire);

        var wind = Box("Wind wave", "Wind", Vector3.zero, new Vector3(8, 2, 8), trigger: true);
        var windWave = wind.AddComponent<WindWaveScript>();
        windWave.puissance = 20;
        // The wind sound is a child of the wind box, so it goes into the prefab with it, and each
        // copy's WindAudio points at that copy's own child.
        windWave.WindAudio = Sound("Wind", 10, loop: true, volume: 0, parent: wind.transform).gameObject;
        windWave.WindAudio.AddComponent<WindAudioScript>();
        sol.WaveVent = Engine.Prefab(wind);

        var crushFX = Engine.Prefab(Make("Crushing FX", null, typeof(ParticleSystem)));
        var crushAudio = Engine.Prefab(Sound("Crushing", 1));
        // Every destructible gets the same damage, fire and force settings; only name, tag, place,
        // size, HP and score differ, and its fire effect is a hidden child.
        DestructibleScript Destructible(string name, string tag, Vector3 position, Vector3 scale, int hp, int destructionScore)
        {
            var body = Box(name, tag, position, scale);
            body.AddComponent<Rigidbody>();
            var destructible = body.AddComponent<DestructibleScript>();
            destructible.HP = hp;
            destructible.destructionScore = destructionScore;
            destructible.EarthDamge = 10;
            destructible.FirePointPerSecond = 5;
            destructible.fireTime = 3;
            destructible.minimalForce = 5;
            destructible.canBeLit = true;
            destructible.FireFX = Hidden("Fire", body.transform);
            return destructible;
        }
        foreach (var (name, position) in new[] { ("Building A", new Vector3(10, 1.5f, 0)), ("Building B", new Vector3(-10, 1.5f, 0)), ("Building C", new Vector3(0, 1.5f, 15)) })
        {
            // A centre of 1.5 and a height of 4 put each building's base at -0.5, the top of the
            // ground, whose centre is at -1 and whose height is 1.
            var building = Destructible(name, "Building", position, new Vector3(4, 4, 4), 100, 500);
            building._isBuilding = true;
            building.destoryedBuilding = new Mesh();
            building.gameObject.AddComponent<MeshFilter>().mesh = new Mesh();
            building.GetComponent<Rigidbody>().mass = 1000;
            var crushing = building.gameObject.AddComponent<CrushingScript>();
            crushing.CrushingVFX = crushFX;
            crushing.CrushingAudio = crushAudio;
            Make("Wilhelm trigger", building.transform).tag = "WilhelmTrigger";
        }
        Destructible("Car", "Destructible", new Vector3(-5, 0, 5), Vector3.one, 50, 200);

        var targets = Make("Targets").AddComponent<TargetConteneurScript>();
        foreach (var position in new[] { new Vector3(-20, 0, -10), new Vector3(20, 0, -10), new Vector3(0, 0, -25) })
            targets.targetList.Add(Box("Target", "Target", position, Vector3.one, trigger: true).transform);
        foreach (var (name, position) in new[] { ("Person 1", new Vector3(0, 0, -10)), ("Person 2", new Vector3(0, 0, -20)) })
        {
            var person = Destructible(name, "Destructible", position, Vector3.one, 20, 50);
            person.shouldHaveNavMesh = person.getNavMesh = true;
            person.gameObject.AddComponent<NavMeshAgent>().speed = 2;
            var people = person.gameObject.AddComponent<PeopleScript>();
            people._targetConteneurScript = targets;
            // ToList gives each person its own list of targets, so changing one person's list
            // leaves the container's list and the other person's list untouched.
            people.targetList = targets.targetList.ToList();
            person.gameObject.AddComponent<SendWilhelmScript>().AmbianceManager = ambiance.gameObject;
        }

        Box("Ambulance call", "Untagged", new Vector3(5, 0, -5), Vector3.one).AddComponent<SendAmbulanceScript>().AmbianceManager = ambiance.gameObject;
    }
}
