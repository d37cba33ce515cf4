/// <summary>
/// An AI component of the AI holder: it builds the rules library's AI (AI) for a seat.
/// </summary>
public interface IAIObject<TAI, TGame>
{
    TAI AI { get; }

    void Init(int playernumber, TGame game, bool forceinit);

    void Init(int playernumber);

    void ResetInitialization();
}
