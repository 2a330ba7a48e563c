/*
 * Counts Timer down each frame while Active, then spawns the optional prefab at this object's
 * position and rotation and destroys the object.
 */
using UnityEngine;

public class DestroyTimer : MonoBehaviour
{
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private float Timer = 0;

    [SerializeField]
    private bool _active = true;
    public bool Active { get => _active; set => _active = value; }
    void Update()
    {
        

        if (Active)
        {
        // Clearing Active pauses the countdown with the remaining time kept; a Timer of 0 or less
        // fires on the first active frame.
        Timer -= Time.deltaTime;
            if(Timer <= 0)
            {
                if (prefab)
                {
                  GameObject.Instantiate(prefab, this.transform.position,this.transform.rotation);
                }
                Destroy(gameObject);

            }
        }
    }
}
