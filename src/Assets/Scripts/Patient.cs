/*
 * Represents one patient that registers with the NPCSpawner above it on Start and can be switched
 * between infected and healthy. Infecting shows a five-second kill cam, then after half a second
 * updates the animator, blood effect, spawner status and GameManager's done count. Curing reverses
 * those steps without the kill cam. Both paths check isInfected, so the counts change once per
 * transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Patient : MonoBehaviour
{
    public                  Animator    animator;
    public                  GameObject  KillCam;
    public                  GameObject  BloodSpatter;

    public                  cakeslice.Outline Outline;
    public                  int         DefaultColor = 2;
    
    private                 bool        isInfected = false;
    private GameObject                  killCamImage;
    private                 NPCSpawner  spawner;

    // Start is called before the first frame update
    void Start()
    {
        Outline = GetComponent<cakeslice.Outline>();
        Outline.color = DefaultColor;

        killCamImage = GameObject.Find("GameManager/KillCam");
        spawner = GetComponentInParent<NPCSpawner>();
        // Registering raises GameManager's patient total, and it requires an NPCSpawner on this
        // object or one of its parents.
        spawner.Register(this);
    }

    IEnumerator SetIsInfected()
    {
        if (!isInfected)
        {
            // The flag is set before the delay, so a second start during the wait does nothing.
            isInfected = true;
            DefaultColor = 1;

            StartCoroutine(ShowKillCam());

            yield return new WaitForSeconds(0.5f);

            animator.SetBool("IsInfected", true);
            BloodSpatter.SetActive(true);
            spawner.UpdateStatus(this, true);
            GameManager.DonePatient();

            SoundManager.SFX.Play("Sounds/Enemies/Vomit", transform.position);
        } 
    }

    IEnumerator ShowKillCam()
    {
        KillCam.SetActive(true);
        killCamImage.GetComponent<RawImage>().enabled = true;

        yield return new WaitForSeconds(5f);

        KillCam.SetActive(false);
        killCamImage.GetComponent<RawImage>().enabled = false;
    }

    public void SetIsntInfected()
    {
        if (isInfected)
        {
            isInfected = false;
            DefaultColor = 2;

            animator.SetBool("IsInfected", false);
            BloodSpatter.SetActive(false);
            spawner.UpdateStatus(this, false);
            GameManager.UndonePatient();
        }
    }
}
