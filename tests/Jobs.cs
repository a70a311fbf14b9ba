/*
 * Drives the game through Program.Run as console commands would, then checks the status lines, the
 * sound lines and the AudioSources the host reports. xUnit builds a fresh Jobs for every test. Its
 * constructor sends Console output into a StringWriter, rebuilds scene First through Program.Start
 * and collects each played source. Host, Time and Program.Wards are static, so each test relies on
 * Program.Start resetting them. Run returns only the text its commands printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Jobs
{
    readonly StringWriter output = new StringWriter();
    readonly List<AudioSource> played = new List<AudioSource>();

    /// <summary>
    /// SetOut comes first so that the menu music line printed while the scene starts is captured.
    /// The += comes after Program.Start because Start assigns Host.Played with =, which would drop
    /// an earlier handler.
    /// </summary>
    public Jobs()
    {
        Console.SetOut(output);
        Program.Start();
        Host.Played += played.Add;
    }

    /// <summary>
    /// Records the output length first and returns only what follows. That includes each status
    /// line plus any sound or exception lines printed meanwhile.
    /// </summary>
    string Run(params string[] commands)
    {
        int start = output.ToString().Length;
        foreach (string command in commands)
            Console.WriteLine(Program.Run(command));
        return output.ToString().Substring(start);
    }

    /// <summary>
    /// Gives up after 100 waits, 10 s of game time, and returns the text either way, so the
    /// caller's assertion reports a miss.
    /// </summary>
    string WaitFor(string text)
    {
        string run = "";
        for (int i = 0; i < 100 && !run.Contains(text); i++)
            run += Run("wait 0.1");
        return run;
    }

    /// <summary>
    /// Child 0 is the model and child 1 the camera, in the order BuildFirst makes them.
    /// </summary>
    static Transform Bird => GameObject.Find("Seagull").transform;
    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Infect(1, 5) sends SetIsInfected to Patient1 through Patient5 (5 - 1 + 1 = 5 commands), then
    /// runs the extra commands.
    /// </summary>
    string Infect(int from, int to, params string[] then) =>
        Run(Enumerable.Range(from, to - from + 1).Select(i => "send Patient" + i + " SetIsInfected").Concat(then).ToArray());
    /// <summary>
    /// Returns the latest source played with that clip; Last throws if there is none.
    /// </summary>
    AudioSource Source(string clip) => played.Last(s => s.clip.name == clip);

    [Fact]
    public void StartAwakensThenStartsSceneFirst()
    {
        Assert.Contains("timer=1 patients=\"0 of 44\"", Run("wait 1"));
        Assert.StartsWith("sound Music/Menu at (0.0, 0.0, 0.0)", output.ToString());
        Assert.All(Enumerable.Range(1, 44), i => Assert.False(Get<cakeslice.Outline>("Patient" + i).enabled));
        Assert.Contains(GameObject.FindGameObjectsWithTag("Window"), w => Math.Abs(w.transform.position.x - Bird.position.x) < 0.1f);
    }

    [Fact]
    public void PlayFadesMenuIntoLoopingIdle()
    {
        string run = Run("wait 1", "click StartGame", "wait 0.5");
        Assert.Contains("sound Music/Idle", run);
        Assert.Matches(@"bgm=\[Music/Menu 0\.[1-8]0, Music/Idle 0\.[2-9]0\]", run);

        Assert.Contains("bgm=[Music/Idle 1.00]", Run("wait 1"));
        Assert.True(Source("Music/Idle").loop);
        Assert.False(SoundManager.instance.GetComponent<AudioSource>().isPlaying);

        SoundManager.UI.FadeInto("Music/Attack");
        Assert.Equal(1, Source("Music/Attack").volume);
    }

    [Fact]
    public void SeagullSettlesAboveTheFloorTurnsAndTiltsItsCamera()
    {
        Run("wait 3");
        Assert.InRange(Bird.position.y, 1.09f, 1.12f);
        float z = Bird.position.z;

        Run("axis Vertical 1", "wait 1");
        Assert.InRange(Bird.position.z - z, 3.45f, 3.55f);
        Assert.Equal(0, Bird.GetChild(1).localEulerAngles.x, 1);
        Assert.InRange(Vector3.Distance(Get<Transform>("MainCamera").position, Bird.TransformPoint(new Vector3(0, 7.5f, 0))), 0, 2);

        Run("axis Vertical -1", "axis Horizontal 1", "wait 0.3");
        Assert.Equal(90, Bird.eulerAngles.y, 1);
        Run("axis Horizontal 0", "wait 1");
        Assert.Equal(45, Bird.GetChild(1).localEulerAngles.x, 1);
    }

    [Fact]
    public void PatientBelowIsAimedUntilTheSeagullMovesOn()
    {
        Run("wait 1.7");
        Assert.Equal(0, Get<cakeslice.Outline>("Patient1").color);
        Run("axis Horizontal 1", "wait 1.2", "axis Horizontal 0");
        Assert.Equal(0, Get<cakeslice.Outline>("Patient1").color);

        Run("wait 0.6");
        Assert.Equal(2, Get<cakeslice.Outline>("Patient1").color);
        Assert.Equal(0, Get<cakeslice.Outline>("Patient2").color);
    }

    [Fact]
    public void Fire1InfectsThePatientBelow()
    {
        string run = Run("wait 1.7", "press Fire1", "wait 0.02");
        Assert.Contains("sound Sounds/Player/Attack", run);
        Assert.True(GameObject.Find("Poop(Clone)"));
        Assert.True(GameObject.Find("Patient1/KillCam"));
        Assert.Contains("killcam=True", run);

        run = Run("wait 0.52");
        Assert.False(GameObject.Find("Poop(Clone)"));
        Assert.Contains("sound Sounds/Enemies/Vomit at (10.0, 0.5, 2.0)", run);
        Assert.Contains("patients=\"1 of 44\" notes=[Transmitted!]", run);
        Patient patient = Get<Patient>("Patient1");
        Assert.True(patient.animator.GetBool("IsInfected"));
        Assert.True(patient.BloodSpatter.activeSelf);

        Assert.Contains("patients=\"2 of 44\"", Run("wait 0.1", "press Fire1", "wait 0.6"));
        Assert.Equal(1, patient.Outline.color);
        Assert.Contains("notes=[] killcam=False", Run("wait 5"));

        Notifications.Show2("Transmitted!");
        Notifications.Show("Too Slow");
        Assert.Contains("notes=[]", Run("wait 2.02"));
    }

    [Fact]
    public void SamePatientAgainCountsNothingAndTheTenthAlerts()
    {
        Infect(1, 9, "wait 1");
        string run = Run("send Patient9 SetIsInfected", "wait 1");
        Assert.DoesNotContain("Vomit", run);
        Assert.DoesNotContain("Alert", output.ToString());

        run = Run("send Patient10 SetIsInfected", "wait 1");
        Assert.Contains("patients=\"10 of 44\"", run);
        Assert.Contains("sound Announcer/Alert", run);
    }

    [Fact]
    public void CureCountsDownOnlyForAnInfectedPatient()
    {
        Infect(1, 4, "wait 1");
        Assert.Contains("patients=\"3 of 44\"", Run("send Patient1 SetIsntInfected"));
        Assert.Contains("patients=\"3 of 44\"", Run("send Patient5 SetIsntInfected"));
        Patient patient = Get<Patient>("Patient1");
        Assert.False(patient.animator.GetBool("IsInfected"));
        Assert.False(patient.BloodSpatter.activeSelf);
        Assert.Equal(2, patient.DefaultColor);

        Run("send Patient5 SetIsInfected", "wait 1");
        Assert.False(Program.Wards[0].CurrentGuard);
    }

    [Fact]
    public void WardOutlinesItsPatientsAndShowsItsGuard()
    {
        Run("wait 1.5");
        Assert.True(Get<cakeslice.Outline>("Patient6").enabled);
        Assert.False(Get<cakeslice.Outline>("Patient12").enabled);

        Infect(1, 5, "wait 1");
        string run = Run("wait 6");
        Assert.Contains("sound Music/Idle", run);
        Assert.Contains("vision=False", run);
        Assert.False(Program.Wards[0].CurrentGuard.activeSelf);
        Assert.False(Get<cakeslice.Outline>("Patient6").enabled);

        run = Run("axis Horizontal 1", "wait 0.6", "axis Horizontal 0", "wait 1");
        Assert.Contains("sound Music/Attack", run);
        Assert.Contains("sound Sounds/Enemies/Catch", run);
        Assert.Contains("vision=True", run);
        Assert.True(Program.Wards[0].CurrentGuard.activeSelf);
    }

    [Fact]
    public void HalfAWardInfectedBringsOneGuard()
    {
        Assert.DoesNotContain("Catch", Infect(1, 4, "wait 1"));

        string run = Run("send Patient5 SetIsInfected", "wait 0.54");
        Assert.Contains("sound Sounds/Enemies/Catch at (10.0, 1.0, 12.0)", run);
        Assert.Equal(0.5f, Source("Sounds/Enemies/Catch").volume);
        GameObject guard = Program.Wards[0].CurrentGuard;
        Assert.Equal("Guard(Clone)", guard.name);
        Assert.Contains("vision=True", run);
        Assert.DoesNotContain("Music/Attack", run);

        Assert.Contains("sound Music/Attack", Run("wait 0.5"));
        Infect(6, 8, "wait 1");
        Assert.Same(guard, Program.Wards[0].CurrentGuard);
    }

    [Fact]
    public void GuardRoamsChasesAndAttacks()
    {
        Infect(34, 38);
        Infect(1, 5, "wait 3", "axis Horizontal 0.5");
        Vector3 spawn = Program.Wards[3].transform.position, roaming = Program.Wards[3].CurrentGuard.transform.position;
        Assert.InRange(Vector3.Distance(spawn, roaming), 0.1f, 20);
        Assert.InRange(Vector3.Distance(Bird.position, Program.Wards[0].CurrentGuard.transform.position), 0, 10);

        string run = WaitFor("Barrel Roll!");
        Assert.Contains("notes=[Barrel Roll!]", run);
        Assert.DoesNotContain("Too Slow", run);

        run = WaitFor("Too Slow");
        Assert.Contains("sound Sounds/Player/GetHit", run);
        Assert.Contains("notes=[Too Slow]", run);
        Assert.Contains("post=Hit", run);
        Assert.Contains(GameObject.FindGameObjectsWithTag("Window"), w => Vector3.Distance(w.transform.position, Bird.position) < 3);
        Assert.Contains("post=Normal", Run("wait 4"));

        Run("axis Horizontal 0", "send Seagull Respawn", "wait 0.02");
        Assert.Equal(0, Bird.eulerAngles.y, 1);
    }

    [Fact]
    public void EvadeCancelsTheAttackAndRollsTheModel()
    {
        Infect(1, 5, "wait 3", "axis Horizontal 0.5");
        WaitFor("Barrel Roll!");
        Assert.Contains("sound Sounds/Player/Laugh", Run("press Fire2", "wait 0.02"));
        float heading = Bird.eulerAngles.y;

        Run("wait 0.2");
        Assert.InRange(Bird.GetChild(0).localEulerAngles.z, 100, 200);
        Assert.Equal(heading, Bird.eulerAngles.y);
        Run("wait 0.4");
        Assert.Equal(0, Bird.GetChild(0).localEulerAngles.z);

        string run = Run("wait 3");
        Assert.DoesNotContain("Too Slow", run);
        Assert.DoesNotContain("GetHit", run);
    }

    [Fact]
    public void HitGuardDiesAndResurrectsAtItsSpawnPoint()
    {
        Infect(1, 5, "wait 1.5");
        Assert.Contains("hp=0 shown=False", Run("send Guard(Clone) GetHit 1"));
        Assert.False(Get<CharacterController>("Guard(Clone)").enabled);

        Assert.Contains("hp=1 shown=True", Run("wait 5.02"));
        Assert.True(Get<Enemy>("Guard(Clone)").enabled);
        Assert.InRange(Vector3.Distance(Program.Wards[0].transform.position, Program.Wards[0].CurrentGuard.transform.position), 0, 0.2f);
    }

    [Fact]
    public void AnnouncerAsksTheWayOnlyTheFirstTime()
    {
        Assert.Contains("sound Announcer/DoYouKnow", Run("wait 10.5"));

        Run("axis Horizontal 1", "wait 0.6", "axis Horizontal 0", "wait 1.5");
        Assert.InRange(Bird.position.z, 25, 29);
        Assert.Single(played, s => s.clip.name == "Announcer/DoYouKnow");
    }

    [Fact]
    public void FortyFourthPatientWins()
    {
        Run("wait 1.7", "press Fire1", "wait 0.6");
        string run = Infect(2, 44, "wait 0.6");
        Assert.Contains("sound Announcer/Win", run);
        Assert.Contains("patients=\"44 of 44\" notes=[]", run);
        Assert.Contains("complete=True", run);
        Assert.Contains("bgm=[]", run);

        Vector3 position = Bird.position;
        Assert.Contains("timer=3 ", Run("wait 2"));
        Assert.Equal(position, Bird.position);
    }

    [Fact]
    public void ReplayStartsOver()
    {
        Infect(1, 44, "wait 1");
        string run = Run("click Replay", "wait 1");
        Assert.Contains("sound Music/Menu", run);
        Assert.Contains("patients=\"0 of 44\"", run);
        Assert.Contains("complete=False", run);
        Assert.False(Pause.IsPaused);
    }

    [Fact]
    public void PlaySoundPlaysOnEachChannel()
    {
        string run = Run("wait 0.2", "send PlayBGM DoPlaySound 1", "send PlaySFX DoPlaySound 8", "send PlayAnnouncer DoPlaySound 3", "send PlayUI DoPlaySound 9");
        Assert.Contains("bgm=[Music/Menu 0.90, Music/Idle 0.10]", run);
        Assert.Contains("sound Sounds/Player/Laugh at (0.0, 0.0, -20.0)", run);
        Assert.InRange(Source("Sounds/Player/Laugh").pitch, 0.9f, 1.3f);
        Assert.Contains("sound Announcer/Alert at (0.0, 0.0, 0.0)", run);
        Assert.Same(SoundManager.instance.AnnMixerGroup, Source("Announcer/Alert").outputAudioMixerGroup);
        Assert.Contains("sound Sounds/Player/Attack at (0.0, 0.0, 0.0)", run);
        Assert.Same(SoundManager.instance.UIMixerGroup, Source("Sounds/Player/Attack").outputAudioMixerGroup);
    }

    [Fact]
    public void ClipsAreKeptSourcesReusedAndAMissingClipThrows()
    {
        Run("wait 0.2", "send PlaySFX DoPlaySound 8", "send PlayUI DoPlaySound 9", "wait 0.5", "send PlaySFX DoPlaySound 8");
        AudioSource first = played[0], second = played[2];
        Assert.Same(first.clip, second.clip);
        Assert.NotSame(first, second);
        int sources = SoundManager.instance.GetComponents<AudioSource>().Length;

        Run("wait 0.6", "send PlayUI DoPlaySound 9");
        Assert.False(first.gameObject);
        Assert.True(second.gameObject);
        Assert.Equal(sources, SoundManager.instance.GetComponents<AudioSource>().Length);

        Assert.Contains("NullReferenceException: Nope does not exists!", Run("send SoundManager GetClipFromPath Nope"));
        Assert.Contains("timer=2", Run("wait 1"));
    }
}
