using System.Collections;
using System.Collections.Generic;
using ArabicSupport;
using UnityEngine.Events;

#region | Using References |

using UnityEngine;

#endregion

/// <summary>
/// Drop zombie.
/// </summary>
public class DropZombie : TransformBehaviour
{
    #region Fields & Properties

    public Animator animator;
    public GameObject characterModel;
    public GameObject characterModelBody;

    public Vector3 lastPosition;
    /// <summary>
    /// The delta position.
    /// </summary>
    public Vector3 deltaPosition;

    /// <summary>
    /// The velocity.
    /// </summary>
    public float velocity;
    public float lastVelocity;

    /// <summary>
    /// The speed multiplier.
    /// </summary>
    public float speedMultiplier = 1.0f;

    /// <summary>
    /// The zombie data.
    /// </summary>
    [SerializeField]
    ZombieData zombieData;

    /// <summary>
    /// Gets the value.
    /// </summary>
    public int Value
    {
        get { return zombieData.Value; }
    }

    /// <summary>
    /// Gets the reward.
    /// </summary>
    public int Reward
    {
        get { return zombieData.Reward; }
    }

    /// <summary>
    /// Gets the index.
    /// </summary>
    public int Index
    {
        get { return zombieData.Index; }
    }

    /// <summary>
    /// Gets the zombie data.
    /// </summary>
    public ZombieData ZombieData
    {
        get { return zombieData; }
    }

    /// <summary>
    /// Gets the score.
    /// </summary>
    public int Score
    {
        get
        {
            return zombieData.Score;
        }
    }
    #endregion


    #region Unity

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    void OnDisable()
    {
        
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        deltaPosition = transform.position - lastPosition;
        velocity = deltaPosition.magnitude;
        lastPosition = transform.position;

        // Per-frame distance, scaled by speedMultiplier and divided by localScale.x, then blended
        // 90/10 with the previous frame. Example: moving 0.2 at scale 2 with multiplier 1 gives
        // 0.1, or 0.09 after a previous 0.
        velocity = velocity * speedMultiplier / transform.localScale.x;

        velocity = (velocity * 0.9f) + (lastVelocity * 0.1f);
        lastVelocity = velocity;

        // A zero displacement stays zero after Normalize, so facing only changes when the object
        // moved.
        deltaPosition.Normalize();
        if (deltaPosition.magnitude > 0.0f)
        {
            transform.forward = deltaPosition;
        }

        animator.SetFloat("velocity", velocity);
    }
    #endregion

    #region Methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // Unity calls this Awake instead of the base one, so this call is what sets the move
        // delegates used on appear.
        base.Awake();
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
        characterModel.transform.localPosition = Vector3.zero;
        characterModel.transform.localRotation = Quaternion.identity;
        // Without this reset, the first Update after enabling would count the jump from the old
        // position as movement.
        lastPosition = transform.position;
    }

    /// <summary>
    /// Sets the zombie data.
    /// </summary>
    /// <param name="data">Data.</param>
    public void SetZombieData(ZombieData data)
    {
        zombieData = data;
    }

    /// <summary>
    /// Appear the specified targetPos.
    /// </summary>
    /// <param name="targetPos">Target position.</param>
    public void Appear(Vector3 targetPos)
    {
        // StartCoroutine fails on an inactive object, so the call is skipped instead.
        if (!gameObject.activeSelf)
        {
            return;
        }

        animator.Play("Fly");
        // Stopping by name ends only a pending appear coroutine; a move it already started keeps
        // running.
        StopCoroutine(nameof(ZombieAppearCoroutine));
        StartCoroutine(nameof(ZombieAppearCoroutine), targetPos);
    }

    /// <summary>
    /// Zombies the appear coroutine.
    /// </summary>
    /// <returns>The appear coroutine.</returns>
    IEnumerator ZombieAppearCoroutine(object obj)
    {
        var targetPos = (Vector3)obj;
        var orgPos = transform.position;
        var time = 1.0f;
        var moveTransformData = TransformData<Vector3>.Init(orgPos, targetPos, time);
        // The move runs as its own coroutine, one second and linear from the current position.
        // This one ends after a frame.
        PlayAnimation<Vector3>(this.moveWorldFunc, moveTransformData);
        yield return null;
    }

    #endregion
}
