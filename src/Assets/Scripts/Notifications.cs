/*
 * Shows short messages on one of two UI labels through static calls that use the instance stored
 * in Awake, and each message hides itself two seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Notifications : MonoBehaviour
{
    public Text                 notificationText = null;
    public Text                 notificationText2 = null;
    private static Notifications instance;

    private void Awake()
    {
        instance = this;
    }

    public static void Show(string text)
    {
        // When no label is assigned, the Text component on this same object is used instead.
        if (!instance.notificationText)
        {
            instance.notificationText = instance.GetComponent<Text>();
        }
        // Stopping the pending hide first gives each new message the full two seconds; this
        // depends on the coroutine being started by its string name, as below.
        instance.StopCoroutine("HideInSeconds");
        instance.notificationText.text = text;
        instance.notificationText.gameObject.SetActive(true);
        instance.StartCoroutine("HideInSeconds", 2f);

        
    }

    public static void Show2(string text)
    {
        if (!instance.notificationText2)
        {
            instance.notificationText2 = instance.GetComponent<Text>();
        }
        instance.StopCoroutine("HideInSeconds2");
        instance.notificationText2.text = text;
        instance.notificationText2.gameObject.SetActive(true);
        instance.StartCoroutine("HideInSeconds2", 2f);
    }


    IEnumerator HideInSeconds(float timeout)
    {
        yield return new WaitForSeconds(timeout);
        instance.notificationText.gameObject.SetActive(false);
    }

    IEnumerator HideInSeconds2(float timeout)
    {
        yield return new WaitForSeconds(timeout);
        instance.notificationText2.gameObject.SetActive(false);
    }

    public static void HideAll()
    {
        // Both labels must be assigned, or already filled in by Show and Show2, before this runs.
        instance.notificationText.gameObject.SetActive(false);
        instance.notificationText2.gameObject.SetActive(false);
    }
}
