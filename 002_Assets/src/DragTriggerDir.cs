/// <summary>
/// The directions in which moving the pointer starts dragging an object: None (it can't be
/// dragged; the default), Horizontal, Vertical or Both.
/// </summary>
public enum DragTriggerDir
{
    None = 0,
    Horizontal = 1,
    Vertical = 2,
    Both = 3
}
