/*
 * Forwards enable, destroy and 2D trigger callbacks to UnityEvents set in the Inspector, skipping
 * each while the component is disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class Events : MonoBehaviour
{
    /// <summary>
    /// A concrete serializable subclass lets the generic event appear in the Inspector.
    /// </summary>
    [System.Serializable]private class EventPhysics : UnityEvent<Collider2D> { }
    [SerializeField] EventPhysics OnTriggerEnter, OnTriggerStay;
    [SerializeField] UnityEvent onDestroy, onEnable;

    private void OnEnable()
    {
        if (!enabled) return;

        onEnable.Invoke();
    }

    private void OnDestroy()
    {
        if (!enabled) return; 

        onDestroy.Invoke();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!enabled) return;

        OnTriggerEnter.Invoke(collision);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!enabled) return; 

        OnTriggerStay.Invoke(collision);
    }
}
