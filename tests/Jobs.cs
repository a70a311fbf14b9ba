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

    public Jobs()
    {
        Console.SetOut(output);
        Program.Start();
        Host.Played += played.Add;
    }

    string Run(params string[] commands)
    {
        int start = output.ToString().Length;
        foreach (string command in commands)
            Console.WriteLine(Program.Run(command));
        return output.ToString().Substring(start);
    }

    string WaitFor(string text)
    {
        string run = "";
        for (int i = 0; i < 100 && !run.Contains(text); i++)
            run += Run("wait 0.1");
        return run;
    }

    static Transform Bird => GameObject.Find("Seagull").transform;
    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    string Infect(int from, int to, params string[] then) =>
        Run(Enumerable.Range(from, to - from + 1).Select(i => "send Patient" + i + " SetIsInfected").Concat(then).ToArray());
    AudioSource Source(string clip) => played.Last(s => s.clip.name == clip);

    [Fact]
    public void J1_StartAwakensThenStartsSceneFirst()
    {
        Assert.Contains("timer=1 patients=\"0 of 44\"", Run("wait 1"));
        Assert.StartsWith("sound Music/Menu at (0.0, 0.0, 0.0)", output.ToString());
        Assert.All(Enumerable.Range(1, 44), i => Assert.False(Get<cakeslice.Outline>("Patient" + i).enabled));
        Assert.Contains(GameObject.FindGameObjectsWithTag("Window"), w => Math.Abs(w.transform.position.x - Bird.position.x) < 0.1f);
    }

    [Fact]
    public void J2_PlayFadesMenuIntoLoopingIdle()
    {
        string run = Run("wait 1", "click StartGame", "wait 0.5");
        Assert.Contains("sound Music/Idle", run);
        Assert.Matches(@"bgm=\[Music/Menu 0\.[1-8]0, Music/Idle 0\.[2-9]0\]", run);

        Assert.Contains("bgm=[Music/Idle 1.00]", Run("wait 1"));
        Assert.True(Source("Music/Idle").loop);
        Assert.False(SoundManager.instance.GetComponent<AudioSource>().isPlaying);
    }
}
