/*
 * Base for player bonuses. BonusManager calls StartBonus once and UpdateBonus every frame, and
 * reads K() and the icon for the UI. Subclasses that expire advance _duration themselves.
 */
using UnityEngine;

public abstract class Bonus : MonoBehaviour
{
    [SerializeField] protected Sprite Icon;
    [SerializeField, Range(0, 100)] protected float Duration;
    [SerializeField] protected float _duration;

    public abstract void StartBonus(Player player);
    public abstract void UpdateBonus();

    public float K()
    {
        // Fraction of Duration elapsed, so 3 of 10 seconds gives 0.3.
        return _duration / Duration;
    }
    public bool destroy()
    {
        // Strictly greater, so expiry comes on the first frame past Duration.
        return _duration > Duration;
    }

    public Sprite GetIcon()
    {
        return Icon;
    }
}
