/*
 * Hides itself at start. A click opens the yes/no panel to confirm quitting, which calls
 * Application.Quit on yes and does nothing on no.
 */
using UnityEngine;

public class ExitGameButton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void OnClick()
    {
        zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(I2.Loc.ScriptLocalization.Get("Really quit"),
            Application.Quit, () => { }, false, false);
    }
}
