/*
 * Drives a zombie's Animator from how far its transform moved each frame, and turns the zombie to
 * face that movement. Awake finds an Animator among the children if none was assigned. It then
 * registers this object as the listener of a ZombieAnimationEvent on the Animator's object, which
 * is how the callbacks below get called. Attack posts a notification that carries the Zombie
 * component and spawns dust effects at each hand that is assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZombieAnimationController : MonoBehaviour, IZombieAnimationEvent
{
    public Animator animator;
    public GameObject rightHand;
    public GameObject leftHand;
    
    public Vector3 lastPosition;
    public Vector3 deltaPosition;
    public float velocity;
    public float speedMultiplier = 1f;
    public float moveSpeed = 1f;

    void Awake()
    {
        if (animator == null)
		{
			animator = gameObject.GetComponentInChildren(typeof(Animator)) as Animator;
		}
		
		if (animator != null)
        {
            var animationEvent = animator.GetComponent<ZombieAnimationEvent>();
            if (animationEvent != null)
            {
                animationEvent.AddAnimationEventListener(this);
            }
        }
    }

    void OnEnable()
    {
	    // Resetting here stops a re-enabled object from counting the distance it moved while
	    // disabled as movement in its first frame.
	    lastPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
	    deltaPosition = this.transform.position - lastPosition;
	    
	    // This is distance per frame, not per second, so the value changes with frame rate before
	    // speedMultiplier scales it.
	    velocity = deltaPosition.magnitude;
	    lastPosition = this.transform.position;
	    velocity *= speedMultiplier;
	    
        animator.SetFloat("velocity", velocity);
        
        // Facing is set only while moving, since a zero vector gives no direction. deltaPosition
        // keeps any vertical change, so the model can tilt up or down.
        if (velocity > 0)
        {
	        transform.forward = deltaPosition;
        }
        
    }

    public void AddAnimationEffect()
    {
    }

    public void DeadAnimationEnded()
    {
    }

    public void Attack()
    {
	    // The payload holds the Zombie under the key "zombie", and GetComponent gives null if none
	    // is attached.
	    var data = new Dictionary<string, System.Object>();

	    var zombie = gameObject.GetComponent<Zombie>();
	    data.Add("zombie", zombie);
	    SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.ZombieAnimationController_Attack, data);

	    if (rightHand != null)
	    {
		    SceneSingleton<EffectManager>.Instance.ZombieBlockDustEffect(rightHand.transform.position);
	    }
	    if (leftHand != null)
	    {
		    SceneSingleton<EffectManager>.Instance.ZombieBlockDustEffect(leftHand.transform.position);
	    }
    }
}
