/*
 * Checks single game scripts in small scenes built by hand. Each test registers and loads its own
 * scene, drives frames with Engine.Step or Engine.Run, and sends mouse or fade messages directly
 * instead of going through the menu. Helper objects carry a collider and child particle systems,
 * and the tests check them for contact effects.
 */
using System;
using UnityEngine;
using Xunit;

public class ComponentTests
{
    static void Scene(Action build)
    {
        Engine.RegisterScene("Components", build);
        Engine.LoadScene("Components");
    }

    static GameObject WithParticles(string name, Vector3 position)
    {
        var made = new GameObject(name, typeof(Collider));
        made.transform.position = position;
        // Two child particle systems, so a test can check that both indices 0 and 1 start playing
        // on contact.
        for (int i = 0; i < 2; i++) new GameObject("FX", typeof(ParticleSystem)).transform.parent = made.transform;
        return made;
    }

    [Fact]
    public void GridgeneratorMakesItsGridOfPulsingCubesThatPlayWhatTheyTouch()
    {
        Gridgenerator grid = null;
        GameObject touched = null;
        Scene(() =>
        {
            var cube = WithParticles("Cube", Vector3.zero);
            cube.GetComponent<Collider>().isTrigger = true;
            cube.AddComponent<CubeBehavior>();
            grid = new GameObject("Grid").AddComponent<Gridgenerator>();
            grid.X = 3;
            grid.Y = 2;
            // The template cube becomes a prefab for the grid to copy, and the test expects X × Y
            // = 3 × 2 = 6 cubes under the grid.
            grid.cube = Engine.Prefab(cube);
            touched = WithParticles("Touched", new Vector3(-50, 0, -52));
        });
        Engine.Step();
        var cubes = grid.GetComponentsInChildren<CubeBehavior>();
        Assert.Equal(6, cubes.Length);
        Assert.Equal("(-48.0, 0.0, -49.0)", cubes[5].transform.position.ToString());
        Assert.Equal(1.1f, cubes[0].transform.localScale.y, 3);
        Assert.False(touched.GetComponentsInChildren<ParticleSystem>()[1].isPlaying);
        // After 0.4 s a pulsing cube has reached the object at (-50, 0, -52), whose effects were
        // not playing before.
        Engine.Run(0.4f);
        Assert.True(touched.GetComponentsInChildren<ParticleSystem>()[0].isPlaying);
        Assert.True(touched.GetComponentsInChildren<ParticleSystem>()[1].isPlaying);
        Engine.Run(3.5f);
        Assert.True(cubes[0].transform.localScale.x < 3);
    }

    [Fact]
    public void FloorManagerSpawnsOneEarthquake()
    {
        FloorManagerScript floor = null;
        Scene(() =>
        {
            floor = new GameObject("Floor", typeof(Collider)).AddComponent<FloorManagerScript>();
            // Layer 8 is the layer that the host's mouse raycast mask 256 (1 << 8) hits.
            floor.gameObject.layer = 8;
            floor.camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
            floor.Earthquake = Engine.Prefab(new GameObject("Earthquake", typeof(EarthquakeScript)));
        });
        // Two mouse-ups arrive before a frame runs, yet the assertion below expects only one
        // Earthquake clone.
        floor.gameObject.SendMessage("OnMouseUp");
        floor.gameObject.SendMessage("OnMouseUp");
        Engine.Step();
        // FindGameObjectsWithTag("Untagged") collects every untagged object, and the filter keeps
        // the clones.
        Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "Earthquake(Clone)");
    }

    [Fact]
    public void FXAudioScriptFadesInThenOutAndGoes()
    {
        AudioSource audio = null;
        Scene(() =>
        {
            audio = new GameObject("FX sound", typeof(AudioSource), typeof(FXAudioScript)).GetComponent<AudioSource>();
            // Starting almost silent lets the fade-in be measured as a rise past 0.02 within one
            // second.
            audio.volume = 0.01f;
        });
        audio.gameObject.SendMessage("BeginFadeIn");
        Engine.Run(1);
        var faded = audio.volume;
        Assert.True(faded > 0.02f);
        audio.gameObject.SendMessage("BeginFadeOut");
        Engine.Run(0.2f);
        Assert.True(audio.volume < faded);
        Engine.Run(1);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the source
        // has been destroyed.
        Assert.True(audio == null);
    }

    [Fact]
    public void AmbianceFadesTheCalmTownOutAtTheFirstStrikeEvenBeforeItIsFullyIn()
    {
        AmbianceManagerScript ambiance = null;
        Scene(() =>
        {
            ComplexAudioSource Silent(string name)
            {
                var audio = new GameObject(name, typeof(AudioSource)).GetComponent<AudioSource>();
                audio.volume = 0;
                return new ComplexAudioSource(Engine.Prefab(audio), 0.3f, 0.5f);
            }
            ambiance = new GameObject("Ambiance").AddComponent<AmbianceManagerScript>();
            ambiance.NatureAudio = Silent("Nature");
            ambiance.TownCalmAudio = Silent("Calm");
            ambiance.TownPanicAudio = Silent("Panic");
            ambiance.TownScreamAudio = Silent("Screams");
        });
        // Half a second in, the calm town is still fading in when the first strike arrives.
        Engine.Run(0.5f);
        ambiance.FirstStrike();
        Engine.Run(1);
        Assert.Null(GameObject.Find("Calm(Clone)"));
    }
}
