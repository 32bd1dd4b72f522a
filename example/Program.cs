// The host's part: the two scenes built in code and wired as the editor wires them, frames run and
// clicks typed from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each scene builder swaps in a fresh object list, so this class keeps across scene loads only the
/// mixer and the scene name, while the reader name lives in the builder that Register captures.
/// </summary>
public static class Program
{
    /// <summary>
    /// Set by the two builders as they run and printed in brackets by Show; the tests read it to
    /// tell which scene a click loaded.
    /// </summary>
    public static string scene;
    /// <summary>
    /// One mixer is handed to every Settings menu that BuildMenu makes, so a volume set before a
    /// reload is still there after it; until SetVolume runs, Show prints 0 because GetFloat leaves
    /// the out value at its default.
    /// </summary>
    static readonly AudioMixer mixer = new AudioMixer();

    public static void Main(string[] args)
    {
        var quit = false;
        // Application.Quit raises this event, and the loop below stops before reading the next
        // line.
        Application.quitting += () => quit = true;
        // The first argument names the reader script to enable on the car in Main; with no
        // argument it is null and neither MoveCarCOM3 nor MoveCarCOMPORT is enabled.
        Register(args.FirstOrDefault());
        SceneManager.LoadScene("Game Menu");
        // One frame runs so that Awake and Start have run before the first state is printed.
        Wait(1 / 60f);
        Console.WriteLine(Show());
        for (string line; !quit && (line = Console.ReadLine()) != null;)
        {
            if (line.StartsWith("wait "))
            {
                // "wait 2" gives 120 frames, each followed by a 16 ms sleep (1000 / 60 in integer
                // division), so a reader on a real port sees time pass at about the game's pace.
                Wait(float.Parse(line.Substring(5), CultureInfo.InvariantCulture), 1000 / 60);
            }
            else
            {
                Click(line);
            }
            Console.WriteLine(Show());
        }
    }

    public static void Register(string reader)
    {
        // LoadScene calls these builders; the lambda captures reader, so Main enables the reader
        // named at registration whenever it is loaded.
        SceneManager.builders["Game Menu"] = BuildMenu;
        SceneManager.builders["Main"] = () => BuildMain(reader);
    }

    // Frames of 1/60 s, each then a sleep of so many milliseconds.
    public static void Wait(float seconds, int sleep = 0)
    {
        // The frame count is rounded, so 8.2 s gives 492 frames and 1/60 s gives exactly one.
        for (var i = 0; i < Math.Round(seconds * 60); i++)
        {
            SceneManager.Frame(1 / 60f);
            Thread.Sleep(sleep);
        }
    }

    // "TYPE.METHOD [ARG]": a click on the control wired to that method of the active TYPE.
    public static void Click(string line)
    {
        // Every parameter of the method is converted from words[1]; a method with no parameters
        // never reads it, so "uiManager.Play" needs no argument.
        var words = line.Split(' ');
        var names = words[0].Split('.');
        try
        {
            // Only enabled scripts on active objects count, so after a scene change the click
            // reaches the current scene's script, and a disabled reader is skipped.
            var target = Object.FindObjectsOfType<MonoBehaviour>().First(s => s.enabled && s.GetType().Name == names[0]);
            var method = target.GetType().GetMethod(names[1]);
            // The text is converted with the invariant culture, so "-12.5" becomes the float -12.5
            // and "True" or "true" becomes a bool.
            method.Invoke(target, method.GetParameters()
                .Select(p => Convert.ChangeType(words[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }
        catch (TargetInvocationException e)
        {
            // An exception thrown by the clicked method itself is printed with its own stack.
            Console.WriteLine(e.InnerException);
        }
        catch (Exception)
        {
            // Any other failure, such as no matching script, no such method (Invoke on null), a
            // missing argument or a failed conversion, is reported as a missing control.
            Console.WriteLine("No control for: " + line);
        }
    }

    public static string Show()
    {
        // Every active GameObject is listed, and one that carries a Text also shows that text in
        // quotes.
        var shown = Object.FindObjectsOfType<GameObject>()
            .Select(g => g.GetComponent<Text>() is Text t ? $"{g.name} \"{t.text}\"" : g.name);
        // The menu has no car, so the position and velocity print empty there.
        var car = Object.FindObjectsOfType<CarScript>().FirstOrDefault()?.GetComponent<Rigidbody>();
        var playing = Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => a.gameObject.name);
        mixer.GetFloat("volume", out var volume);
        return $"[{scene}] {string.Join(", ", shown)} | car at {car?.transform.position} velocity {car?.velocity}"
            + $" | playing: {string.Join(", ", playing)} | window {Screen.width}x{Screen.height}"
            + $" {(Screen.fullScreen ? "full screen" : "windowed")} {Screen.orientation}"
            + $" | quality {QualitySettings.GetQualityLevel()} | volume {volume}";
    }

    static void BuildMenu()
    {
        scene = "Game Menu";
        // None of the menu's panels is named, so every panel that Wire makes here starts hidden.
        Wire(new GameObject("uiManager").AddComponent<uiManager>());
        new GameObject("SettingsMenu").AddComponent<SettingsMenu>().audioMixer = mixer;
        new GameObject("ScreenResolution").AddComponent<ScreenResolution>();
    }

    static void BuildMain(string reader)
    {
        scene = "Main";
        var car = new GameObject("Car");
        car.transform.position = new Vector3(0, -4, 0);
        car.AddComponent<Rigidbody>();
        var carScript = car.AddComponent<CarScript>();
        // MoveCarCOM2 starts disabled and is enabled by the port dropdown; of the other two
        // readers, only the one named by the host's argument is enabled.
        car.AddComponent<MoveCarCOM2>().enabled = false;
        car.AddComponent<MoveCarCOM3>().enabled = reader == nameof(MoveCarCOM3);
        car.AddComponent<MoveCarCOMPORT>().enabled = reader == nameof(MoveCarCOMPORT);
        var audioMan = new GameObject("audioMan");
        audioMan.AddComponent<AudioSource>();
        carScript.am = audioMan.AddComponent<AudioManager>();
        var count = new GameObject("count");
        var delayStart = new GameObject("delayStart");
        delayStart.AddComponent<DelayedStart>().countDown = count;
        var carSpawn = new GameObject("carSpawn");
        carSpawn.transform.position = new Vector3(0, 6, 0);
        // The eight enemies are inactive prefabs, so they are not found, updated or collided with
        // until the spawner copies one.
        carSpawn.AddComponent<SpawnCars>().cars = Enumerable.Range(1, 8).Select(_ => EnemyCar()).ToArray();
        var track = new GameObject("Track");
        track.AddComponent<Renderer>();
        track.AddComponent<MoveTrack>().speed = 0.5f;
        var ports = new GameObject("COMPORTS").AddComponent<COMPORTS>();
        (ports.Ports, ports.Car, carScript.Ports, ports.audioMan, ports.count, ports.delayStart, ports.carSpawn) =
            (car, car, car, audioMan, count, delayStart, carSpawn);
        // These start hidden; the tests expect PlayNow to show them.
        foreach (var waiting in new[] { car, audioMan, count, delayStart, carSpawn })
        {
            waiting.SetActive(false);
        }
        // Wire runs after the fields above are set, so it only makes objects for fields still
        // null, and here only the Connected panel starts shown.
        Wire(ports, "Connected");
        Wire(carScript, "intimerandscore", "inGameDestroyCar");
        var results = new GameObject("uiManager").AddComponent<uiManager>();
        // The results menu reuses the car's settings panel; assigning it before Wire stops Wire
        // from making a second one.
        results.SettingMenu = carScript.SettingMenu;
        results.carScripts = car;
        Wire(results);
    }

    static GameObject EnemyCar()
    {
        var enemy = new GameObject("Enemy Car") { tag = "Enemy Car" };
        enemy.AddComponent<EnemyMoveCar>().speed = -3f;
        enemy.SetActive(false);
        return enemy;
    }

    // Each empty GameObject, Text or AudioSource field gets an object of the field's name; such a
    // GameObject is a panel, hidden unless it is named in shown.
    static void Wire(MonoBehaviour script, params string[] shown)
    {
        // Only public instance fields that are still null are filled; fields of any other type
        // stay null.
        foreach (var field in script.GetType().GetFields().Where(f => f.GetValue(script) == null))
        {
            var type = field.FieldType;
            if (type == typeof(GameObject) || type == typeof(Text) || type == typeof(AudioSource))
            {
                var made = new GameObject(field.Name);
                // Text and AudioSource holders are always active; a panel is active only if its
                // field name was passed in.
                made.SetActive(type != typeof(GameObject) || shown.Contains(field.Name));
                field.SetValue(script, type == typeof(Text) ? made.AddComponent<Text>()
                    : type == typeof(AudioSource) ? made.AddComponent<AudioSource>() : made);
            }
        }
    }
}
