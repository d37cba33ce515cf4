/*
 * Holds the widescreen flag and fades the menu and game overlays, and writes the obliqueness
 * values into the main camera's projection matrix whenever they change.
 */
using UnityEngine;
using UnityEngine.UI;

public class WideScreenScaleController : zfMonoBehaviourSingleton<WideScreenScaleController>
{

    public bool IsWideScreen;
    public float ScreenHeight { get; set; }
    public Vector2 obliqueness;
    private Vector2 lastObliqueness;
    [SerializeField]
    private CanvasGroup menuOverlay;
    [SerializeField]
    private CanvasGroup gameOverlay;

    void Start()
    {
        IsWideScreen = false;
        ShowMenuOverlay(IsWideScreen);
    }
    
    void Update()
    {
        // lastObliqueness starts at zero, so an obliqueness of zero never touches the matrix; any
        // other value shifts the projection sideways (x) and vertically (y).
        if(lastObliqueness != obliqueness)
        {
            Matrix4x4 m = Camera.main.projectionMatrix;
            m[0, 2] = obliqueness.x;
            m[1, 2] = obliqueness.y;
            Camera.main.projectionMatrix = m;
        }
        lastObliqueness = obliqueness;
    }

    /// <summary>
    /// The alpha fades over half of GUIMovementDuration, but raycast blocking and interactivity
    /// change at once, so a hidden overlay stops taking input before it has faded out.
    /// </summary>
    public void ShowMenuOverlay(bool show)
    {
        Go.to(menuOverlay, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0));
        menuOverlay.blocksRaycasts = show;
        menuOverlay.interactable = show;
        Go.to(gameOverlay, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0));
        gameOverlay.blocksRaycasts = show;
        gameOverlay.interactable = show;

    }
}
