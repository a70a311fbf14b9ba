/*
 * Keeps the round's shared state: a seconds timer, the counts of registered and done patients, and
 * the Window-tagged spawn points. Awake stores the instance in a static field, so every static
 * method reaches the most recently awoken GameManager, and one must exist before any of them is
 * called. The patient counts drive the on-screen counter, the difficulty ratio that enemies read,
 * and the win sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public  Text                          patientNumberText;
    public  Text                          TimerText;
    public  GameObject                    MissionComplete;
    public  float                         elapsed;
    public  float                         lastElapsed;

    private static GameManager            instance;
    private        GameObject             player;

    public int                            totalPatients = 0;
    public int                            donePatients = 0;
    private        GameObject[]           Windows = {};

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        instance = this;

        Windows = GameObject.FindGameObjectsWithTag("Window");
        player = GameObject.FindGameObjectWithTag("Player");
    }

    void Start()
    {
        SoundManager.BGM.Play("Music/Menu");
    }

    void LateUpdate()
    {
        if (Pause.IsPaused) return;

        elapsed = Time.time;
        // The label is rewritten only when the rounded second changes; for example, 3.4 shows 3,
        // and the text updates again once Time.time reaches 3.5.
        if ((lastElapsed != Mathf.Round(elapsed)))
        {
            lastElapsed = Mathf.Round(elapsed);
            TimerText.text = lastElapsed.ToString();
        }
    }

    void UpdatePatientsText() {
        patientNumberText.text = donePatients + " of " + totalPatients;
    }


    /// <summary>
    /// Static methods below 
    /// </summary>

    public static void AddPatient()
    {
        instance.totalPatients++;

        instance.UpdatePatientsText();
    }
    public static void DonePatient()
    {
        instance.donePatients++;

        instance.UpdatePatientsText();

        // The milestones use exact equality, so each one fires every time the count reaches it,
        // including after a patient is undone and then done again.
        if (instance.donePatients == 10)
        {
            SoundManager.SFX.Play("Announcer/Alert", instance.player.transform.position);
        }

        // Win
        if (instance.donePatients == 44)
        {
            Notifications.HideAll();

            // On a win, the game pauses, the music stops and notices are hidden before the
            // MissionComplete panel is shown.
            Pause.StaticPause();

            SoundManager.BGM.StopAll();

            instance.MissionComplete.SetActive(true);

            SoundManager.SFX.Play("Announcer/Win", instance.player.transform.position);
        }
    }
    public static void UndonePatient()
    {
        instance.donePatients--;

        instance.UpdatePatientsText();
    }
    public static float GetRatio()
    {
        // Done divided by total as a float; for example, 11 of 44 gives 0.25.
        return ((float)instance.donePatients / instance.totalPatients);
    }
    public static void RandomPosition(out Vector3 position, out Quaternion rotation)
    {
        // Integer Random.Range excludes its upper bound, so every window index is reachable; with
        // no Window-tagged objects, index 0 is out of range and this throws.
        Transform window = instance.Windows[Random.Range(0, instance.Windows.Length)].transform;

        position = window.position;
        rotation = window.rotation;
    }

    /// <summary>
    /// Menu Options Below -- (these could already be done better)
    /// </summary>


    public void StartGame()
    {
        SoundManager.BGM.FadeInto("Music/Idle");
    }

    public void Replay()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("First");
    }
}
