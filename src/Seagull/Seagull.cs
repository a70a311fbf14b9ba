/*
 * Drives the player-controlled seagull: each unpaused frame it zeroes rigidbody motion, then
 * either glides along the ground while steering, highlighting and infecting patients below it, or,
 * during the barrel-roll evade coroutine, only flies straight. A downward raycast finds the
 * Patient under the bird, swaps outline colours as the target changes, and on Fire1 starts
 * infection and a short-lived poop effect. A second raycast against the Movable layer eases the
 * height toward 1.1 units above the hit point. Trigger zones track the current NPCSpawner so
 * evading can cancel its guard's attack, and Respawn moves the bird to a random GameManager
 * position.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections;
using SleekRender;

public class Seagull : MonoBehaviour
{
    public Transform Camera;
    public float MoveSpeed = 3.5f, RotationSpeed = 6f, VerticalSpeed = 2f;
    /// <summary>
    /// Yaw in degrees, accumulated from horizontal input and written to the transform each frame.
    /// </summary>
    float rot = 0f;

    float currentVelocity;
    /// <summary>
    /// Camera pitch in degrees, kept between 0 and 45.
    /// </summary>
    private float camRot = 20f;
    float zRotation = 0f;
    bool isRotating = false;

    RaycastHit hit;
    /// <summary>
    /// Currently highlighted patient; its outline is restored to DefaultColor when the target
    /// changes or is lost.
    /// </summary>
    Patient lastPatient;

    public GameObject PoopPrefab;

    int movableMask;
    NPCSpawner currentSpawner;
    Rigidbody rb;

    public SleekRenderPostProcess PostProcessor;
    public SleekRenderSettings NormalPostProcessSettings, HitPostProcessSettings;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        movableMask = LayerMask.GetMask("Movable");

        // Initial placement uses the no-hit variant, so no hit sound or hit post-processing plays.
        Respawn(false);
    }
    void Update()
    {
        if (Pause.IsPaused) return;

        // Velocities are cleared every frame so physics contacts cannot push the bird; movement is
        // set directly on the transform below.
        rb.angularVelocity = Vector3.zero;
        rb.velocity = Vector3.zero;

        // During the evade roll, input, targeting and ground-following are all skipped.
        if (!isRotating)
        {
            if (Input.GetButtonDown("Fire2"))
            {
                StartCoroutine("EvadeManeuver");
            }

            // Casts straight down from the bird with no layer mask; only a hit carrying a Patient
            // counts as a target.
            if (Physics.Raycast(transform.position, transform.up * -1, out hit) && hit.transform.GetComponent<Patient>())
            {
                Patient p = hit.transform.GetComponent<Patient>();

                if (lastPatient != p)
                {
                    if (lastPatient)
                        lastPatient.Outline.color = lastPatient.DefaultColor;
                    // The new target gets outline colour 0 while the previous one returns to its
                    // DefaultColor.
                    p.Outline.color = 0;
                    lastPatient = p;
                }

                // Fire1 only acts while a patient is under the bird; infection runs as a coroutine
                // on the patient itself.
                if (Input.GetButtonDown("Fire1"))
                {
                    lastPatient.StartCoroutine("SetIsInfected");
                    StartCoroutine("SpawnPoop");
                }
            }
            else if (lastPatient)
            {
                lastPatient.Outline.color = lastPatient.DefaultColor;
                lastPatient = null;
            }

            // This cast only hits colliders on the Movable layer within 100 units.
            if (Physics.Raycast(transform.position, transform.up * -1, out hit, 100f, movableMask))
            {
                // Lerp from the current ground distance toward 1.1 units: with distance 3,
                // VerticalSpeed 2 and deltaTime 0.02 the factor is 0.04, so y = 3 + (1.1 - 3) *
                // 0.04 = 2.924, and the height eases down over several frames.
                float y = Mathf.Lerp(hit.distance, 1.1f, Time.deltaTime * VerticalSpeed);
                // Position is rebuilt from the hit point each frame, plus a forward step of
                // MoveSpeed units per second.
                transform.position = hit.point + new Vector3(0, y, 0) + transform.forward * Time.deltaTime * MoveSpeed;
            }
            // RotationSpeed is applied once per frame, with no deltaTime factor.
            rot += Input.GetAxis("Horizontal") * RotationSpeed;
        }
        else
        {
            // While rolling there is no ground-following, so the height stays where it was.
            transform.position += transform.forward * Time.deltaTime * MoveSpeed;
        }
        // Only yaw is kept on the root; the roll is applied to the first child instead.
        transform.eulerAngles = new Vector3(0, rot, 0);
        // Positive vertical input lowers camRot, tilting the camera up.
        camRot = Mathf.Clamp(camRot - Input.GetAxis("Vertical"), 0, 45);
        Camera.localRotation = Quaternion.Euler(new Vector3(camRot, 0, 0));
    }

    IEnumerator EvadeManeuver()
    {
        SoundManager.SFX.Play("Sounds/Player/Laugh", transform.position);

        // Only cancels when the bird is inside a spawner trigger that has a current guard.
        if (currentSpawner && currentSpawner.CurrentGuard)
            currentSpawner.CurrentGuard.SendMessage("CancelAttack");

        zRotation = 0f;
        isRotating = true;

        // Rolls the first child at 720 degrees per second, so a full turn takes about half a
        // second; the last step can overshoot 360 before being reset to 0.
        while (zRotation < 360)
        {
            zRotation += 720 * Time.deltaTime;
            transform.GetChild(0).localEulerAngles = new Vector3(0, 0, zRotation);
            yield return new WaitForEndOfFrame();
        }
        zRotation = 0f;
        transform.GetChild(0).localEulerAngles = new Vector3(0, 0, zRotation);
        isRotating = false;
    }
    IEnumerator SpawnPoop()
    {
        var go = Instantiate(PoopPrefab, transform.position, Quaternion.identity);
        SoundManager.SFX.Play("Sounds/Player/Attack", transform.position);
        // The dropped prefab lives for 0.5 seconds, then the notification shows and it is
        // destroyed.
        yield return new WaitForSeconds(0.5f);
        Notifications.Show2("Transmitted!");
        Destroy(go);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.GetComponent<NPCSpawner>())
        {
            currentSpawner = other.transform.GetComponent<NPCSpawner>();
        }
    }
    /// <summary>
    /// Leaving any spawner trigger clears the reference, even if another overlapping spawner is
    /// still entered.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.transform.GetComponent<NPCSpawner>())
        {
            currentSpawner = null;
        }
    }

    /// <summary>
    /// The parameterless form counts as being hit and plays the hit sound and effects.
    /// </summary>
    void Respawn()
    {
        Respawn(true);
    }

    void Respawn(bool gotHit)
    {
        if (gotHit)
        {
            SoundManager.SFX.Play("Sounds/Player/GetHit", transform.position);
        }
        GameManager.RandomPosition(out var pos, out var rotation);
        transform.position = pos;
        transform.rotation = rotation;
        // Replaces the rotation just set with yaw only, 90 degrees less than the spawn yaw, and
        // syncs rot so Update keeps that heading.
        transform.localEulerAngles = new Vector3(0, rotation.eulerAngles.y - 90, 0);
        rot = transform.localEulerAngles.y;

        if (gotHit)
        {
            PostProcessor.settings = HitPostProcessSettings;
            StartCoroutine(ResetPostProcess());
        }
    }

    /// <summary>
    /// Restores normal post-processing four seconds after a hit; overlapping hits each start their
    /// own timer.
    /// </summary>
    IEnumerator ResetPostProcess()
    {
        yield return new WaitForSeconds(4f);
        PostProcessor.settings = NormalPostProcessSettings;
    }
}
