// The game's jobs, driven as the player drives them: the example's scenes, clicks and frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Time.time when PlayNow was clicked, so that ClockTo can measure the car's clock from it.
    /// </summary>
    float start;

    static void Load(string scene, string reader = null)
    {
        // The builders are registered again on every load, so that Main picks up this test's
        // reader.
        Program.Register(reader);
        SceneManager.LoadScene(scene);
    }

    // Loads Main with the given reader, presses PlayNow and waits out the countdown.
    CarScript Play(string reader = null)
    {
        Load("Main", reader);
        Program.Click("COMPORTS.PlayNow");
        start = Time.time;
        // 492 frames, just past the 8 s countdown; time scale is 0 during the countdown, so start
        // still equals Time.time once it ends.
        Program.Wait(8.2f);
        return CarScript.instance;
    }

    // One frame that brings the car's clock to the given second.
    void ClockTo(float seconds)
    {
        // With a time scale of 1, one frame of the missing seconds lands exactly on the target: at
        // 0.5 s elapsed, ClockTo(61.2f) runs one 60.7 s frame.
        SceneManager.Frame(seconds - (Time.time - start));
    }

    static void Hit(CarScript car, int enemies)
    {
        // Copies of the first prefab are placed on the car, and one frame lets the overlap check
        // call OnCollisionEnter on both sides.
        var prefab = Only<SpawnCars>().cars[0];
        for (var i = 0; i < enemies; i++)
        {
            Object.Instantiate(prefab, car.transform.position, car.transform.rotation);
        }
        SceneManager.Frame(1 / 60f);
    }

    /// <summary>
    /// Single throws unless exactly one active object of the type exists.
    /// </summary>
    static T Only<T>() where T : Object => Object.FindObjectsOfType<T>().Single();

    // What the action writes on standard output.
    static string Output(Action action)
    {
        var original = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        action();
        Console.SetOut(original);
        return output.ToString();
    }

    [Fact]
    public void MenuButtonsShowPanelsLoadScenesAndQuit()
    {
        Load("Game Menu");
        var menu = Only<uiManager>();
        var panels = new[] { menu.SettingMenu, menu.ConfirmGloveMenu, menu.inConfirmRestart, menu.inConfirmReplay, menu.inConfirmExit };
        foreach (var button in new[] { "Settings", "ConfirmHandMenu", "ConfirmRestart", "ConfirmReplay", "ConfirmExit" })
        {
            Program.Click("uiManager." + button);
        }
        Assert.All(panels, panel => Assert.True(panel.activeSelf));
        var quits = 0;
        Action quit = () => quits++;
        // The handler counts quitting events and is removed afterwards, because the event is
        // static and outlives this test.
        Application.quitting += quit;
        Assert.Contains("Has Quit", Output(() => Program.Click("uiManager.Exit")));
        Application.quitting -= quit;
        Assert.Equal(1, quits);
        // Play on the menu loads Main, and Home on Main's results menu goes back.
        Program.Click("uiManager.Play");
        Assert.Equal("Main", Program.scene);
        Program.Click("uiManager.Home");
        Assert.Equal("Game Menu", Program.scene);
    }

    [Fact]
    public void SettingsSetVolumeQualityAndFullScreen()
    {
        Load("Game Menu");
        // The setting is static and shared with other tests, so the test flips whatever value it
        // finds.
        var fullScreen = Screen.fullScreen;
        Program.Click("SettingsMenu.SetVolume -12.5");
        Program.Click("SettingsMenu.SetQuality 4");
        Program.Click("SettingsMenu.SetFullScreen " + !fullScreen);
        Assert.True(Only<SettingsMenu>().audioMixer.GetFloat("volume", out var volume));
        Assert.Equal(-12.5f, volume);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(!fullScreen, Screen.fullScreen);
    }

    [Fact]
    public void WindowIs430By700WindowedAndAutoRotates()
    {
        Load("Game Menu");
        Program.Click("SettingsMenu.SetFullScreen true");
        // The frame lets Start run; the asserted window holds even though full screen was just
        // requested.
        Program.Wait(1 / 60f);
        Assert.Equal((430, 700, false, ScreenOrientation.AutoRotation), (Screen.width, Screen.height, Screen.fullScreen, Screen.orientation));
    }

    [Fact]
    public void DropdownChoosesThePortAndPlayNowStartsTheGame()
    {
        Load("Main");
        var ports = Only<COMPORTS>();
        // Index 0 only labels the dropdown, while index 1 picks COM2 and enables its reader.
        Program.Click("COMPORTS.HandleInputData 0");
        Assert.Equal("COM PORT", ports.ports.text);
        Assert.False(ports.Ports.GetComponent<MoveCarCOM2>().enabled);
        Program.Click("COMPORTS.HandleInputData 1");
        Assert.Equal("COM2", ports.ports.text);
        Assert.True(ports.Ports.GetComponent<MoveCarCOM2>().enabled);
        Program.Click("COMPORTS.PlayNow");
        Assert.All(new[] { ports.count, ports.delayStart, ports.audioMan, ports.Car, ports.carSpawn }, shown => Assert.True(shown.activeSelf));
        Assert.False(ports.Connected.activeSelf);
    }

    [Fact]
    public void CountdownHoldsGameTimeForEightRealSeconds()
    {
        Load("Main");
        var count = Only<COMPORTS>().count;
        Program.Click("COMPORTS.PlayNow");
        // 474 frames, still inside the countdown, so game time is frozen and only the starting
        // sound plays; 0.2 s more crosses the 8 s mark.
        Program.Wait(7.9f);
        var car = CarScript.instance;
        Assert.Equal((0f, true, true, false), (Time.timeScale, count.activeSelf, car.carStarting.isPlaying, car.am.carSound.isPlaying));
        Program.Wait(0.2f);
        Assert.Equal((1f, false, true), (Time.timeScale, count.activeSelf, car.am.carSound.isPlaying));
        Program.Wait(1f);
        Assert.Equal("00:01", car.timerText.text);
    }

    [Fact]
    public void SpawnerSendsEnemyCarsDownTheScrollingTrack()
    {
        Play();
        Program.Wait(1f);
        var enemy = Only<EnemyMoveCar>();
        Assert.InRange(enemy.transform.position.x, -2.5f, 2.5f);
        var y = enemy.transform.position.y;
        SceneManager.Frame(0.5f);
        // A drop of 1.5 in half a second matches the speed of -3 set in EnemyCar; the comparison
        // uses 3 decimals.
        Assert.Equal(y - 1.5f, enemy.transform.position.y, 3);
        var track = Only<MoveTrack>();
        Assert.Equal(Time.time * track.speed, track.GetComponent<Renderer>().material.mainTextureOffset.y);
        // After five more seconds the enemy has left the scene.
        SceneManager.Frame(5f);
        Assert.DoesNotContain(enemy, Object.FindObjectsOfType<EnemyMoveCar>());
    }

    [Fact]
    public void HitsAreCountedAndStarsDropAtElevenAndTwentyOne()
    {
        var car = Play();
        Hit(car, 1);
        Assert.Equal(("Hits: 1", true), (car.scoreText.text, car.carHit.isPlaying));
        Assert.Empty(Object.FindObjectsOfType<EnemyMoveCar>());
        // The hits add up to 1, 10, 11, 20 and 21, so three stars hold at 10, two stars show at 11
        // and 20, and one star shows at 21.
        foreach (var (hits, stars) in new[] { (9, car.ThreeStars), (1, car.TwoStars), (9, car.TwoStars), (1, car.OneStar) })
        {
            Hit(car, hits);
            Assert.Equal(new[] { stars }, new[] { car.OneStar, car.TwoStars, car.ThreeStars }.Where(shown => shown.activeSelf));
        }
    }

    [Fact]
    public void ClockShowsMinutesAndSecondsThePauseButtonAndTheTimeNotice()
    {
        var car = Play();
        var seen = new List<(bool, bool, string)>();
        // Each pair of times brackets a change the test expects: the pause button at 1 s, the
        // minute rollover at 60 s, and the notice showing between 890 s and 893 s.
        foreach (var second in new[] { 0.95f, 1.05f, 59.4f, 59.7f, 889.9f, 890.1f, 892.9f, 893.1f })
        {
            ClockTo(second);
            Assert.Equal(car.timerText.text, car.saveTimerText.text);
            seen.Add((car.PauseButton.activeSelf, car.TimeRemaining.activeSelf, car.timerText.text));
        }
        Assert.Equal(new[] { (false, false, "00:01"), (true, false, "00:01"), (true, false, "00:59"), (true, false, "01:00"),
            (true, false, "14:50"), (true, true, "14:50"), (true, true, "14:53"), (true, false, "14:53") }, seen);
    }

    [Fact]
    public void PauseMenuStopsTheGameAndQuitShowsResults()
    {
        var car = Play();
        Program.Click("CarScript.Pause");
        Program.Wait(2f);
        // Two seconds pass with time scale 0, so the clock still reads 00:00.
        Assert.Equal((0f, false, true, "00:00"), (Time.timeScale, car.am.carSound.isPlaying, car.inGameMenu.activeSelf, car.timerText.text));
        Program.Click("CarScript.Resume");
        Assert.Equal((1f, true, false), (Time.timeScale, car.am.carSound.isPlaying, car.inGameMenu.activeSelf));
        Program.Click("CarScript.Settings");
        Assert.Equal((true, false), (car.SettingMenu.activeSelf, car.inGameMenu.activeSelf));
        Program.Click("CarScript.CloseSettings");
        Program.Click("CarScript.ConfirmQuit");
        Assert.Equal((true, true, false), (car.inGameMenu.activeSelf, car.inConfirmQuit.activeSelf, car.SettingMenu.activeSelf));
        Program.Click("CarScript.Quit");
        Assert.Equal((true, false, false, false, 0f), (car.inGameResult.activeSelf, car.inConfirmQuit.activeSelf,
            car.inGameMenu.activeSelf, car.intimerandscore.activeSelf, Time.timeScale));
        Program.Click("uiManager.Restart");
        // Restart brings time back to 1 and loads a fresh Main, where Connected starts shown.
        Assert.Equal((1f, true), (Time.timeScale, Only<COMPORTS>().Connected.activeSelf));
    }

    [Fact]
    public void ResultIsPostedOnQuitAndOnceAtTheTimedEnd()
    {
        var posts = new List<string>();
        // Each response is closed only after its body is stored, and WWW waits for that response,
        // so every post is recorded before the click that sent it returns.
        using var listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:80/sqlconnect/");
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                posts.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
                context.Response.Close();
            }
        });
        var car = Play();
        Hit(car, 2);
        // Two hits and a clock of 61.2 s give the posted score 2 and duration 01:01; the colon is
        // form-encoded as %3A.
        ClockTo(61.2f);
        Program.Click("CarScript.Quit");
        Assert.Equal(("2", "01:01"), (car.saveScoreText.text, car.saveTimerText.text));
        car = Play();
        // Frames run one second apart past 900 s, yet only one post with 15:00 is expected for the
        // whole run.
        for (var second = 899; second < 905; second++)
        {
            ClockTo(second + 0.2f);
        }
        Assert.Equal(new[] { "score=2&duration=01%3A01", "score=0&duration=15%3A00" }, posts);
    }

    static Process Glove(string directions, params string[] command)
    {
        // The glove script sits under stubs, four folders above the test output; bash runs it with
        // the directions first and the command after them.
        var glove = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/glove");
        return Process.Start(new ProcessStartInfo("bash", command.Prepend(directions).Prepend(glove))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        });
    }

    [Fact]
    public void FixedNameReaderSteersRightOnOneLeftOnTwoAndKeepsOnOther()
    {
        using var glove = Glove("1020", "sh", "-c", "echo ready; cat");
        // Reading the first line waits until the echo has run, so the command is in place before
        // play starts.
        glove.StandardOutput.ReadLine();
        Play("MoveCarCOM3");
        var body = CarScript.instance.GetComponent<Rigidbody>();
        var seen = "";
        // At most 300 frames of 20 ms each run, until six readings are collected; collecting
        // starts at the first nonzero velocity, so the letters start in step.
        for (var frame = 0; frame < 300 && seen.Length < 6; frame++)
        {
            // The game prints the reading of each pair that it reads.
            if (Output(() => Program.Wait(1 / 60f, 20)) != "" && (seen != "" || body.velocity.x != 0))
            {
                seen += body.velocity.x > 0 ? "R" : body.velocity.x < 0 ? "L" : "0";
            }
        }
        glove.StandardInput.Close();
        glove.WaitForExit();
        // Any six-letter run of the expected sequence passes, so it does not matter which reading
        // was seen first.
        Assert.Contains(seen, "RRLLRRLLR");
    }

    // A silent glove must not hold up the frames.
    [Theory, InlineData("2", "-3"), InlineData("", "0")]
    public void Com2ReaderOpensTheSecondListedPortGreetsTheGloveAndSteers(string directions, string x)
    {
        using var glove = Glove(directions, "dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"));
        // The clicks load Main, pick COM2, press PlayNow and wait 2 s; closing stdin then ends the
        // game's loop, so the process exits.
        glove.StandardInput.Write("uiManager.Play\nCOMPORTS.HandleInputData 1\nCOMPORTS.PlayNow\nwait 2\n");
        glove.StandardInput.Close();
        Assert.True(glove.WaitForExit(60000));
        var output = glove.StandardOutput.ReadToEnd().Split('\n');
        // The ports the game prints are sorted before comparing, so their order does not matter.
        Assert.Equal(new[] { "/dev/ttyUSB0", "/dev/ttyUSB1" }, output.Where(line => line.StartsWith("/dev/")).Order());
        // The last Main state shows an x velocity of -3 after direction "2", and 0 from a glove
        // that sends nothing.
        Assert.Contains($"velocity ({x}.00, 0.00, 0.00)", output.Last(line => line.StartsWith("[Main]")));
        Assert.Equal("glove got: 2", glove.StandardError.ReadToEnd().Trim());
    }
}
