/// <summary>
/// The kind of a sound in the sound manager's table: FX (effects, muted with the effects),
/// Music (muted with the music), NoMusic_FX (effects played while the music is off).
/// </summary>
public enum SountType
{
    FX = 0,
    Music = 1,
    NoMusic_FX = 2
}
