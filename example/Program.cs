// The start: it does the host's part of Unity. It builds scene First from the game's own classes, then runs frames
// on commands read from standard input, one a line, and prints a status line after each.
using System;
using System.Collections.Generic;
using System.Linq;
using SleekRender;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

public static class Program
{
    /// <summary>
    /// Clip paths given to every PlaySound object made at the end of BuildFirst. The tests'
    /// DoPlaySound argument is a zero-based index into it, so 1 is Music/Idle, 8 is
    /// Sounds/Player/Laugh and 9 is Sounds/Player/Attack.
    /// </summary>
    static readonly string[] Clips = { "Music/Menu", "Music/Idle", "Music/Attack", "Announcer/Alert", "Announcer/Win", "Announcer/DoYouKnow",
        "Sounds/Enemies/Catch", "Sounds/Enemies/Vomit", "Sounds/Player/Laugh", "Sounds/Player/Attack", "Sounds/Player/GetHit" };

    /// <summary>
    /// The four ward spawners, Ward1 to Ward4 in order. BuildFirst replaces the list on every
    /// build, so after a reload it holds only the new spawners. Status and the tests read
    /// CurrentGuard from these.
    /// </summary>
    public static List<NPCSpawner> Wards;

    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.WriteLine(Run(line));
    }

    public static void Start()
    {
        // Both assignments must come before Host.Start, which looks the scene up in Scenes and
        // builds it at once. The menu music it starts already reports through Played. Assigning
        // with = drops any handler added earlier.
        Host.Scenes["First"] = BuildFirst;
        Host.Played = source => Console.WriteLine("sound " + source.clip.name + " at " + source.transform.position);
        Host.Start("First");
    }

    public static string Run(string line)
    {
        // RemoveEmptyEntries lets repeated spaces separate words. On a blank line there is no
        // first word, so FirstOrDefault gives null and the switch falls to the help text.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (word.FirstOrDefault())
        {
            case "wait":
                // Runs whole frames of Host.Step seconds, rounded to the nearest count: "wait 0.5"
                // runs 25 frames and "wait 0.001" runs none.
                Host.Run(float.Parse(word[1]));
                break;
            case "press":
                Input.Press(word[1]);
                break;
            case "axis":
                // The value stays in force every frame until another axis command changes it.
                Input.axes[word[1]] = float.Parse(word[2]);
                break;
            case "click":
                GameObject.Find("GameManager").SendMessage(word[1]);
                break;
            case "send":
                // A fourth word that parses as a number goes as a double, and Host.Call converts
                // it to the method's parameter type, so "send Guard(Clone) GetHit 1" passes 1. Any
                // other fourth word goes as a string. With no fourth word the parameterless method
                // is called. A name with no active match sends nothing.
                GameObject.Find(word[1])?.SendMessage(word[2], word.Length < 4 ? null : double.TryParse(word[3], out double d) ? d : word[3]);
                break;
            default:
                // Unknown or empty commands return this line without running a frame or reporting
                // status.
                return "commands: wait S, press B, axis A V, click M, send OBJECT MESSAGE [ARG]";
        }
        return Status();
    }

    /// <summary>
    /// Finds every object anew by name or tag, so the line shows the state after the last command.
    /// Notification objects that are hidden are skipped, because Find ignores inactive objects and
    /// Where drops the nulls.
    /// </summary>
    static string Status()
    {
        GameManager manager = GameObject.Find("GameManager").GetComponent<GameManager>();
        Seagull seagull = GameObject.FindGameObjectWithTag("Player").GetComponent<Seagull>();
        string notes = string.Join(", ", new[] { "Notification", "Notification2" }.Select(GameObject.Find).Where(o => o).Select(o => o.GetComponent<Text>().text));
        // Lists only SoundManager sources that are playing on the BGM group, for example
        // "Music/Menu 0.90, Music/Idle 0.10" during a crossfade.
        string bgm = string.Join(", ", SoundManager.instance.GetComponents<AudioSource>()
            .Where(s => s.isPlaying && s.outputAudioMixerGroup == SoundManager.instance.BGMMixerGroup).Select(s => $"{s.clip.name} {s.volume:F2}"));
        // Only wards with a live guard appear. shown is true only when the guard is active and
        // every renderer under it is enabled.
        string guards = string.Join(", ", Wards.Where(w => w.CurrentGuard).Select(w => w.CurrentGuard).Select(g =>
            $"{g.transform.position} hp={g.GetComponent<Enemy>().HP} shown={g.activeSelf && g.GetComponentsInChildren<Renderer>().All(r => r.enabled)}"));
        // The path GameManager/KillCam picks the HUD image, not the KillCam children of the
        // patients.
        return $"t={Time.time:F2} timer={manager.TimerText.text} patients=\"{manager.patientNumberText.text}\" notes=[{notes}]"
            + $" killcam={GameObject.Find("GameManager/KillCam").GetComponent<RawImage>().enabled} vision={GameObject.Find("GuardVision").GetComponent<RawImage>().enabled}"
            + $" post={seagull.PostProcessor.settings.name} complete={manager.MissionComplete.activeSelf}"
            + $" seagull={seagull.transform.position} heading={seagull.transform.eulerAngles.y:F0} bgm=[{bgm}] guards=[{guards}]";
    }

    /// <summary>
    /// position is set after parent, so it is a world position whatever the parent. The active flag
    /// is applied last.
    /// </summary>
    static GameObject Make(string name, Vector3 position, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = position;
        go.SetActive(active);
        return go;
    }

    static T Box<T>(GameObject go, Vector3 size, bool isTrigger = false) where T : Collider, new()
    {
        T box = go.AddComponent<T>();
        box.size = size;
        box.isTrigger = isTrigger;
        return box;
    }

    /// <summary>
    /// Only creates objects and components. Their Awake and Start run after this returns, when
    /// Host.Load wakes the pending behaviours on active objects.
    /// </summary>
    static void BuildFirst()
    {
        Text[] texts = new[] { "Patients", "Timer", "Notification", "Notification2" }.Select(n => Make(n, Vector3.zero).AddComponent<Text>()).ToArray();
        texts[2].gameObject.SetActive(false);
        texts[3].gameObject.SetActive(false);
        RawImage vision = Make("GuardVision", Vector3.zero).AddComponent<RawImage>();
        vision.enabled = false;

        SoundManager sounds = Make("SoundManager", Vector3.zero).AddComponent<SoundManager>();
        sounds.BGMMixerGroup = new AudioMixerGroup { name = "BGM" };
        sounds.SFXMixerGroup = new AudioMixerGroup { name = "SFX" };
        sounds.UIMixerGroup = new AudioMixerGroup { name = "UI" };
        sounds.AnnMixerGroup = new AudioMixerGroup { name = "Announcer" };

        GameObject gm = Make("GameManager", Vector3.zero);
        GameManager manager = gm.AddComponent<GameManager>();
        manager.patientNumberText = texts[0];
        manager.TimerText = texts[1];
        manager.MissionComplete = Make("MissionComplete", Vector3.zero, null, false);
        Make("KillCam", Vector3.zero, gm.transform).AddComponent<RawImage>().enabled = false;
        gm.AddComponent<Pause>();
        Notifications notifications = gm.AddComponent<Notifications>();
        notifications.notificationText = texts[2];
        notifications.notificationText2 = texts[3];

        // The centre at y -0.5 and a box 1 high put the floor's top at y 0, over 200 by 200.
        GameObject floor = Make("Floor", new Vector3(0, -0.5f, 0));
        floor.layer = LayerMask.NameToLayer("Movable");
        Box<Collider>(floor, new Vector3(200, 1, 200));

        GameObject bird = Make("Seagull", Vector3.zero);
        bird.tag = "Player";
        // The Rigidbody lets the seagull raise trigger messages, which Host sends only when one
        // side has a Rigidbody or is a CharacterController.
        bird.AddComponent<Rigidbody>();
        Box<Collider>(bird, new Vector3(1, 0.5f, 1));
        // Model is child 0 and Camera is child 1; the tests reach them through GetChild, so this
        // order matters.
        Make("Model", Vector3.zero, bird.transform).AddComponent<Renderer>();
        GameObject camera = Make("Camera", Vector3.zero, bird.transform);
        Seagull seagull = bird.AddComponent<Seagull>();
        seagull.Camera = camera.transform;
        seagull.PoopPrefab = Make("Poop", Vector3.zero, null, false);
        seagull.PostProcessor = camera.AddComponent<SleekRenderPostProcess>();
        seagull.PostProcessor.settings = seagull.NormalPostProcessSettings = new SleekRenderSettings { name = "Normal" };
        seagull.HitPostProcessSettings = new SleekRenderSettings { name = "Hit" };
        Make("MainCamera", new Vector3(0, 10, 0)).AddComponent<FollowTarget>().target = bird.transform;

        // The guard template is inactive, so Find and Wake skip it. Instantiate makes active
        // clones named Guard(Clone).
        GameObject guard = Make("Guard", Vector3.zero, null, false);
        guard.AddComponent<NavMeshAgent>();
        Box<CharacterController>(guard, new Vector3(1, 2, 1));
        guard.AddComponent<Animator>().events["Attack"] = "Attacked";
        guard.AddComponent<Enemy>();
        Make("Model", Vector3.zero, guard.transform).AddComponent<Renderer>();

        Wards = new List<NPCSpawner>();
        // Ward w lies at x = 10 + 10w, giving 10, 20, 30 and 40. Its trigger box is 24 long and
        // centred at z 12, so it spans z 0 to 24 and covers its patients at z 2 to 22.
        for (int w = 0; w < 4; w++)
        {
            float x = 10 + w * 10;
            GameObject window = Make("Window" + (w + 1), new Vector3(x, 3, -4));
            window.tag = "Window";
            window.transform.eulerAngles = new Vector3(0, 90, 0);
            GameObject ward = Make("Ward" + (w + 1), new Vector3(x, 1, 12));
            Box<Collider>(ward, new Vector3(8, 4, 24), true);
            NPCSpawner spawner = ward.AddComponent<NPCSpawner>();
            spawner.GuardPrefab = guard;
            spawner.guardVision = vision;
            Wards.Add(spawner);
            for (int i = 0; i < 11; i++)
            {
                // Numbering runs across wards: w = 1 and i = 0 give Patient12 at (20, 0.5, 2). So
                // Ward1 holds Patient1 to Patient11 and Ward4 holds Patient34 to Patient44, 44 in
                // all.
                GameObject p = Make("Patient" + (w * 11 + i + 1), new Vector3(x, 0.5f, 2 + i * 2), ward.transform);
                Box<Collider>(p, new Vector3(1, 1, 1.6f));
                p.AddComponent<cakeslice.Outline>();
                Patient patient = p.AddComponent<Patient>();
                patient.animator = p.AddComponent<Animator>();
                patient.KillCam = Make("KillCam", p.transform.position, p.transform, false);
                patient.BloodSpatter = Make("BloodSpatter", p.transform.position, p.transform, false);
            }
        }

        // A trigger band 40 wide and 2 deep across z 30, from x 5 to x 45, spanning all four
        // wards.
        Box<Collider>(Make("DoYouKnowTheWay", new Vector3(25, 1, 30)), new Vector3(40, 4, 2), true).gameObject.AddComponent<DoYouKnowTheWay>();

        // One PlaySound per channel, named from the enum value (for example PlayBGM or PlaySFX),
        // all at (0, 0, -20).
        foreach (SoundChannelType channel in Enum.GetValues(typeof(SoundChannelType)))
        {
            PlaySound play = Make("Play" + channel, new Vector3(0, 0, -20)).AddComponent<PlaySound>();
            play.SoundChannel = channel;
            play.SoundPaths = Clips;
        }
    }
}
