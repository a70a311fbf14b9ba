/*
 * Groups the patients under one parent, tracks which of them are infected, and spawns a single
 * guard once at least half are. Patients add themselves through Register and report changes
 * through UpdateStatus, and Update watches the resulting dictionary. The trigger volume highlights
 * the patients while something is inside it and, once a guard exists, shows the guard and switches
 * the music as the Player enters and leaves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NPCSpawner : MonoBehaviour
{
    public List<Outline>                        outlines = new List<Outline>();
    public GameObject                           GuardPrefab;
    public GameObject                           CurrentGuard;
    public RawImage                             guardVision;

    private Dictionary<Patient, bool>           patientStatus = new Dictionary<Patient, bool>();

    void Update()
    {
        if (CurrentGuard == null && patientStatus.Count > 0)
            if (patientStatus.Where(t => t.Value == true).Count() >= patientStatus.Count / 2)
            {
                SpawnGuard();
            }

    }

    private void SpawnGuard()
    {
        var audio = SoundManager.SFX.Play("Sounds/Enemies/Catch", transform.position);
        audio.volume = 0.5f;

        // The guard is parented to this spawner's parent; once CurrentGuard is non-null, Update
        // spawns no further guard.
        CurrentGuard = Instantiate(GuardPrefab, transform.position, Quaternion.identity, transform.parent);
        guardVision.enabled = true;

        StartCoroutine(FightMusic());
    }

    IEnumerator FightMusic() 
    {
        yield return new WaitForSeconds(0.5f);

        SoundManager.BGM.FadeInto("Music/Attack");
    }

    public void Register(Patient patient)
    {
        // Add throws if the same patient registers twice; outlines start off until the trigger is
        // entered.
        patientStatus.Add(patient, false);
        patient.Outline.enabled = false;

        GameManager.AddPatient();
    }

    public void UpdateStatus(Patient patient, bool status)
    {
        patientStatus[patient] = status;
    }

    private void OnTriggerEnter(Collider other)
    {
        // if player then start combat music
        if (other.gameObject.tag == "Player" && CurrentGuard)
        {
            SoundManager.BGM.FadeInto("Music/Attack");

            guardVision.enabled = true;
            CurrentGuard.SetActive(true);

            var audio = SoundManager.SFX.Play("Sounds/Enemies/Catch", transform.position);
            audio.volume = 0.5f;
        }

        // Highlight patient
        foreach (KeyValuePair<Patient, bool> pair in patientStatus)
        {
            pair.Key.Outline.enabled = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // if player then stop combat music
        if (other.gameObject.tag == "Player" && CurrentGuard)
        {
            SoundManager.BGM.FadeInto("Music/Idle");

            guardVision.enabled = false;
            CurrentGuard.SetActive(false);
        }

        // Remove patient highlight
        foreach (KeyValuePair<Patient, bool> pair in patientStatus)
        {
            pair.Key.Outline.enabled = false;
        }

    }
}
