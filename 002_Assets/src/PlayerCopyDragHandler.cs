/// <summary>
/// A player entry of the new-game screen that stays in the list when dragged (the AI, another
/// player on this device): the drag takes a copy of it to a seat, so several seats can be filled
/// from it. A copy, once made, is dragged itself, and one dropped beside the seats is removed.
/// </summary>
public class PlayerCopyDragHandler : PlayerDragHandler
{
    /// <summary>True on the copies; the entry in the list is the original.</summary>
    public bool IsCopy { get; set; }

    protected override MenuPlayer PickUp()
    {
        var entry = GetComponent<MenuPlayer>();
        if (IsCopy)
            return entry;

        var copy = zfMonoBehaviourSingleton<NewGameManager>.Instance.CopyPlayer(entry);
        // The copy starts where the original is, so it appears to be lifted out of the list.
        copy.transform.SetParent(transform.parent, false);
        copy.transform.position = transform.position;
        copy.transform.localScale = transform.localScale;
        return copy;
    }
}
