/// <summary>
/// Season read from the date server by GameManager; SeasonAtive shows objects by it.
/// </summary>
public enum Season
{
    Winter,
    Spring,
    Summer,
    Autumn
}
