/*
 * Relays FireAnimationEffect to the single listener set through SetAnimationEventListener, and
 * does nothing while no listener is set; the hammer and axe hooks are empty.
 */
using UnityEngine;

public class TowerAnimationEvent : MonoBehaviour 
    {
    public ITowerAnimationEvent eventListener;

    void Start()
        {
        }

    void Update()
        {
        }

    public void SetAnimationEventListener(ITowerAnimationEvent listener)
        {
        eventListener = listener;
        }

    public void FireAnimationEffect()
        {
        if(eventListener != null)
            {
            eventListener.FireAnimationEffect();
            }
        }

    public void OnHammerEventTriggered()
        {
        }

    public void OnAxeEffectTriggered()
        {
        }
    }
