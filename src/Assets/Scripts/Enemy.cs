/*
 * Drives a NavMesh agent that roams near its spawn point, chases the Player-tagged object once it
 * is within aggro distance, and in attack range starts a delayed attack. The attack cooldown and
 * wind-up both shrink as GameManager's done-patient ratio rises. Update picks one behaviour per
 * frame and does nothing while the game is paused or the enemy is dead. Damage arrives through
 * GetHit; at zero HP the enemy is hidden and disabled, and a timed Ressurect restores full HP at
 * the spawn point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(UnityEngine.AI.NavMeshAgent))]
public class Enemy : MonoBehaviour
{

    [HideInInspector] public int HP;

    [Header("References:")]
    public Transform player;

    private Vector3 _spawnPosition;
    private UnityEngine.AI.NavMeshAgent _navComponent;
    private CharacterController _controller;
    private Animator animator;

    /// <summary>
    /// Time.time when the last attack started; at zero, the first attack can begin once the
    /// cooldown has passed since startup.
    /// </summary>
    float lastAttack = 0;

    [Header("Enemy Attributes:")]
    public int totalHP = 1;

    public float speed = 5;
    public float attackRange = 2;
    public float agroDistance = 10;
    public float roamRadius = 20;
    public float resurrection = 5;

    [HideInInspector] public bool inPlayerBounds = false;
    private bool _roaming = false;

    void Start()
    {
        _controller       = GetComponent<CharacterController>();
        _navComponent     = GetComponent<UnityEngine.AI.NavMeshAgent>();
        _spawnPosition    = this.transform.position;
        HP                = totalHP;
        player            = GameObject.FindGameObjectWithTag("Player").transform;
        animator          = GetComponent<Animator>();
    }

    void Update()
    {
        if (Pause.IsPaused) return;

        if (!IsDead())
        {
            if (InAggroRange())
            {
                Chase();

                if (!InAttackRange()) Chase();
                else
                {
                    // Cooldown is 2 + (1 - ratio) * 8 seconds, so an attack may start every 10 s
                    // at ratio 0, every 6 s at 0.5 and every 2 s at 1.
                    if (Time.time > lastAttack + (2 + (1f - GameManager.GetRatio()) * 8))
                    {
                        lastAttack = Time.time;

                        Notifications.Show("Barrel Roll!");

                        StartCoroutine("WaitForRoll");
                    }
                    else
                    {
                        // Between attacks while in range, the destination is set to the enemy's
                        // own position so the agent holds still.
                        _navComponent.destination = transform.position;
                    }
                }
            }
            else
            {
                // Outside aggro range, a roam point is picked once, then arrival is polled until
                // CheckRoam clears the flag.
                if (!_roaming) FreeRoam();
                else           CheckRoam();
            }
        }
    }

    IEnumerator WaitForRoll()
    {
        // Wind-up is 0.5 + (1 - ratio) * 2 seconds, for example 2.5 s at ratio 0 and 0.5 s at
        // ratio 1; the dead check skips the attack if the enemy died during the wait.
        yield return new WaitForSeconds(0.5f + (1f - GameManager.GetRatio()) * 2);

        if (!IsDead())
        {
            Notifications.Show("Too Slow");

            animator.SetTrigger("Attack");

            StartCoroutine(ResetAttackTrigger());
        }
    }

    bool InAggroRange()
    {
        return Vector3.Distance(transform.position, player.position) < agroDistance;
    }

    bool InAttackRange()
    {
        return Vector3.Distance(transform.position, player.position) < attackRange;
    }

    void Chase()
    {
        Vector3 dest = player.position;

        // Setting y to 0 puts the destination on the ground plane rather than at the player's
        // height.
        dest.y = 0;

        _navComponent.SetDestination(dest);
    }

    void CheckRoam()
    {
        if (!_navComponent.pathPending)
        {
            float distance = _navComponent.remainingDistance;

            // Arrival needs a finished, complete path within stopping distance; the inner check
            // also waits until the agent has no path or has stopped moving.
            if (distance != Mathf.Infinity && _navComponent.pathStatus == UnityEngine.AI.NavMeshPathStatus.PathComplete && _navComponent.remainingDistance <= _navComponent.stoppingDistance)
            {
                // Arrived
                if (!_navComponent.hasPath || _navComponent.velocity.sqrMagnitude == 0f) _roaming = false;
            }
        }
    }

    void FreeRoam()
    {
        _roaming = true;

        // randomized
        Vector3 dest = Random.insideUnitSphere * roamRadius;

        dest += _spawnPosition;

        UnityEngine.AI.NavMeshHit hit;

        // makes sure the sample position is on the navmesh
        UnityEngine.AI.NavMesh.SamplePosition(dest, out hit, roamRadius, 1);

        // get position
        Vector3 finalPosition = hit.position;

        _navComponent.destination = finalPosition;
    }

    public bool IsDead()
    {
        return HP <= 0;
    }

    public void GetHit(double damage)
    {
        // The cast truncates, so 2.9 damage removes 2 HP; HP is clamped to zero before Die runs.
        HP -= (int)damage;

        if (HP <= 0)
        {
            HP = 0;

            Die();
        }
    }

    void Die()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        foreach (Renderer rend in renderers) rend.enabled = false;

        // Disabling this component stops Update. Invoke still fires on a disabled MonoBehaviour,
        // but it finds the method by its string name, so renaming Ressurect breaks revival.
        _controller.enabled = false;
        this.enabled          = false;

        Invoke("Ressurect", resurrection);
    }

    void Ressurect()
    {
        HP = totalHP;
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        foreach (Renderer rend in renderers) rend.enabled = true;

        _controller.enabled = true;
        // The enemy is moved back to spawn and the agent is pointed there before this component is
        // enabled again.
        transform.position = _spawnPosition;
        _navComponent.destination = _spawnPosition;
        this.enabled = true;
    }

    void CancelAttack()
    {
        // Stopping by name works only because WaitForRoll was started with the string overload.
        StopCoroutine("WaitForRoll");

        animator.ResetTrigger("Attack");
    }

    void Attacked()
    {
        GameObject.FindGameObjectWithTag("Player").SendMessage("Respawn");
    }

    IEnumerator ResetAttackTrigger()
    {
        yield return new WaitForSeconds(0.1f);

        // The trigger is cleared 0.1 s after it was set so it does not stay set if the animator
        // has not consumed it.
        animator.ResetTrigger("Attack");
    }
}
