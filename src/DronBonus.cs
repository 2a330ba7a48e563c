/*
 * Bonus that spawns a drone below the visible area at a random x and attaches it to the player. A
 * non-passive one expires after Duration and kills its drone, while a passive one keeps it.
 */
using UnityEngine;

public class DronBonus : Bonus
{
    [SerializeField] bool Passive;
    [SerializeField] Dron PrefabDron;
    Dron dron;

    public override void StartBonus(Player player)
    {
        Vector2Int v2i = PixelPerfectCamera.pixelPerfectCamera.GetScreenResolution();
        // Integer division applies here, so at 480×270 x is picked from -240 to 239 and y is -175.
        dron = Instantiate(PrefabDron, new Vector3(Random.Range(-v2i.x / 2, v2i.x / 2), -v2i.y / 2 - 40), Quaternion.identity);
        dron.Attached(player);
    }
    public override void UpdateBonus()
    {
        if (!Passive)
        {
            _duration += Time.deltaTime;
            if (destroy())
            {
                Destroy(gameObject);
                // Zeroing the drone's health sends it into its death animation instead of
                // destroying it outright.
                dron.Health().health = 0;
                return;
            }
        }
    }
}
