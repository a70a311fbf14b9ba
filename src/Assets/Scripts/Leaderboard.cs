using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so Unity can store these fields.
/// </summary>
[System.Serializable]
public class LeaderboardData
{
    public int Score;
    public string Name;
}

public class Leaderboard : MonoBehaviour
{
    public InputField Input;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
