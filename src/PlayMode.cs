/// <summary>
/// Two playback states, with Play as 0 and Stop as 1.
/// </summary>
public enum PlayMode
{
    Play = 0,
    Stop = 1,
}
