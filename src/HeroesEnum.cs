/// <summary>
/// Kind of unit: Health pays rewards and tallies damage by it, LookAt picks its target by it.
/// </summary>
public enum heroes
{
    Player,
    Enemy
}
