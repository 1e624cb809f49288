/*
 * Broadcasts zombie animation events to every registered listener, in the order the listeners were
 * added. AddAnimationEventListener ignores a listener the list already contains, going by the
 * list's equality check.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieAnimationEvent : MonoBehaviour
    {
    public GameObject effectPrefab;
    public List<IZombieAnimationEvent> eventListenerList = new List<IZombieAnimationEvent>();
    
    void Start()
        {
        }

    void Update()
        {
        }

    public void AddAnimationEventListener(IZombieAnimationEvent listener)
        {
        if (eventListenerList.Contains(listener) == false)
            {
            eventListenerList.Add(listener);
            }
        }

    public void RemoveAnimationEventListener(IZombieAnimationEvent listener)
        {
        if (eventListenerList.Contains(listener))
            {
            eventListenerList.Remove(listener);
            }
        }

    public void AddAnimationEffect()
        {
        // Listeners must not add or remove themselves inside these callbacks, because changing a
        // List<T> during a foreach throws.
        foreach (IZombieAnimationEvent listener in eventListenerList)
            {
            listener.AddAnimationEffect();
            }
        }

    public void AddAnimationEffectAtParent()
        {
        // Calls AddAnimationEffect on each listener, exactly as AddAnimationEffect above does.
        foreach (IZombieAnimationEvent listener in eventListenerList)
            {
            listener.AddAnimationEffect();
            }
        }

    public void DeadAnimationEnded()
        {
        foreach (IZombieAnimationEvent listener in eventListenerList)
            {
            listener.DeadAnimationEnded();
            }
        }

    public void Attack()
        {
        foreach (IZombieAnimationEvent listener in eventListenerList)
            {
            listener.Attack();
            }
        }

    public void PlaySound()
        {
        }
    }
