// Stand-in for Unity's modules, not Unity itself: box colliders and raycasts, Animator, audio that lasts as long as its
// clip, Resources (WAV files), Input set by the host, and the AI, Audio, UI and SceneManagement namespaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Every collider here acts as a box aligned to the world axes around its transform, ignoring
    /// rotation, where Unity's box collider turns with its transform.
    /// </summary>
    public class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 size;

        internal bool Overlaps(Collider other)
        {
            Vector3 d = transform.position - other.transform.position;
            return Math.Abs(d.x) * 2 < size.x + other.size.x && Math.Abs(d.y) * 2 < size.y + other.size.y && Math.Abs(d.z) * 2 < size.z + other.size.z;
        }

        internal float Enter(Vector3 origin, Vector3 direction)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float a = (transform.position[i] - size[i] / 2 - origin[i]) / direction[i];
                float b = (transform.position[i] + size[i] / 2 - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            return near > 0 && near <= far ? near : float.NaN;
        }
    }

    public class CharacterController : Collider
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
    }

    public class Renderer : Behaviour
    {
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// The default mask of -1 includes the Ignore Raycast layer, which Unity's default raycast
        /// mask leaves out.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            direction = direction / direction.magnitude;
            foreach (Collider c in Host.Live<Collider>().Where(c => (layerMask >> c.gameObject.layer & 1) != 0))
            {
                float d = c.Enter(origin, direction);
                if (d <= hitInfo.distance)
                    hitInfo = new RaycastHit { transform = c.transform, point = origin + direction * d, distance = d };
            }
            return hitInfo.transform;
        }
    }

    public static class LayerMask
    {
        static List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// An unknown name is appended and given a new index, where Unity returns -1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName))
                layers.Add(layerName);
            return layers.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, string> events = new Dictionary<string, string>();
        HashSet<string> triggers = new HashSet<string>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        internal void Play()
        {
            foreach (string trigger in triggers.ToList())
            {
                triggers.Remove(trigger);
                if (events.TryGetValue(trigger, out string message))
                    gameObject.SendMessage(message);
            }
        }

        internal override Component Copy()
        {
            Animator copy = (Animator)base.Copy();
            copy.triggers = new HashSet<string>(triggers);
            copy.bools = new Dictionary<string, bool>(bools);
            return copy;
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake;
        public float pitch = 1;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        float _volume = 1, started;
        bool playing;

        public float volume { get => _volume; set => _volume = Mathf.Clamp(value, 0, 1); }
        public bool isPlaying => playing && (loop || Time.time - started < clip.length);

        public void Play()
        {
            playing = true;
            started = Time.time;
            Host.Played?.Invoke(this);
        }

        public void Stop() => playing = false;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
            if (!File.Exists(file))
                return null;
            byte[] wav = File.ReadAllBytes(file);
            return new AudioClip { name = path, length = (wav.Length - 44) / (float)BitConverter.ToInt32(wav, 28) };
        }
    }

    public static class Input
    {
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<string> pressed = new HashSet<string>(), down = new HashSet<string>();

        public static void Press(string buttonName) => pressed.Add(buttonName);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        /// <summary>
        /// An axis that was never set reads 0, where Unity throws for an axis missing from its
        /// input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        /// <summary>
        /// Always succeeds and returns the given point, whatever the distance or area mask; Unity
        /// fails when no navmesh lies within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance;
        public bool hasPath, pathPending;
        public NavMeshPathStatus pathStatus;
        public Vector3 velocity;
        Vector3 _destination;

        public Vector3 destination { get => _destination; set { _destination = value; hasPath = true; } }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        public float remainingDistance => hasPath ? Ahead().magnitude : 0;

        Vector3 Ahead()
        {
            Vector3 ahead = _destination - transform.position;
            ahead.y = 0;
            return ahead;
        }

        /// <summary>
        /// Moves straight at the destination on the horizontal plane, ignoring obstacles and
        /// stoppingDistance, where Unity's agent follows a navmesh path.
        /// </summary>
        internal void Move()
        {
            if (!hasPath)
                return;
            Vector3 ahead = Ahead();
            hasPath = ahead.magnitude > speed * Time.deltaTime;
            velocity = hasPath ? ahead * (speed / ahead.magnitude) : Vector3.zero;
            transform.position += hasPath ? velocity * Time.deltaTime : ahead;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class RawImage : Behaviour
    {
    }

    public class InputField : Behaviour
    {
    }

    public class Outline : Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.Load(sceneName);
    }
}
