using UnityEngine;

public class Pause : MonoBehaviour
{
    public static bool IsPaused = false;

    // A scene that loads starts unpaused.
    void Awake()
    {
        IsPaused = false;
    }

    public static void StaticPause()
    {
        IsPaused = true;
    }
}
