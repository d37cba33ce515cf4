/*
 * Shared yes/no confirmation panel. Init stores wrapped yes/no callbacks, shows the panel and
 * marks it Active. While an exclusive request is open, later Init calls are only logged. DoAction1
 * and DoAction2 play the Exit transition and run the stored callback when it finishes. Hide and
 * ToggleVisibility also leave exclusive mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class YesNoActionPanelManager : zfMonoBehaviourSingleton<YesNoActionPanelManager>
{

    public Text ContentText;

    private Action Action1;
    private Action Action2;

    private bool currentlyInExclusiveMode;

    [SerializeField]
    private Button HideYesNoButton;

    private bool shown = false;

    public bool Active;

    public void Init(string content, Action yes, Action no, bool exclusive = false, bool disableyes = false, bool disableno = false, bool hideyesno = false)
    {
        if (!currentlyInExclusiveMode)
        {
            currentlyInExclusiveMode = exclusive;
            ContentText.text = content;
            // The wrappers clear Active and exclusive mode before running the callback, so a
            // callback can open another panel through Init.
            Action1 = () =>
            {
                Active = false;
                currentlyInExclusiveMode = false;
                // disableyes sends the yes button to the no callback: Init(text, A, B, disableyes:
                // true) runs B from either button. disableno works the other way round.
                if (disableyes)
                {

                    no();
                }
                else
                {
                    yes();
                }
            };
            Action2 = () =>
            {
                Active = false;
                currentlyInExclusiveMode = false;
                if (disableno)
                {
                    yes();

                }
                else
                {
                    no();

                }
            };
            gameObject.GetComponent<zfUGUITweener>().StartTransition("Enter");

            if (HideYesNoButton != null)
            {
                HideYesNoButton.gameObject.SetActive(hideyesno);
            }
            shown = true;
            GetComponent<Image>().raycastTarget = true;

            Active = true;
        }
        else
        {
            _GarvoVoLibs.Db.Log("Use of YesNoPanel, but panel taken exclusively with this content: " + ContentText.text + Environment.NewLine + " Not shown content: " + content);
        }
    }

    public void DoAction1()
    {
        // The action is copied first, so a later Init that replaces Action1 during the exit
        // transition does not change which callback runs.
        Action chosenAction1 = Action1;
        gameObject.GetComponent<zfUGUITweener>().StartTransition("Exit", () =>
       {
           chosenAction1();
       });
        // Exclusive mode ends at once, before the exit finishes, so a new Init can take the panel
        // during the transition.
        currentlyInExclusiveMode = false;
    }

    public void DoAction2()
    {
        Action chosenAction2 = Action2;
        gameObject.GetComponent<zfUGUITweener>().StartTransition("Exit", () =>
        {
            chosenAction2();
        });
        currentlyInExclusiveMode = false;
    }
    public void Hide()
    {
        gameObject.GetComponent<zfUGUITweener>().StartTransition("Exit");
        currentlyInExclusiveMode = false;
        Active = false;
    }

    public void ToggleVisibility()
    {
        if (!shown)
        {
            shown = true;
            GetComponent<Image>().raycastTarget = true;
            gameObject.GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        else
        {
            // Hiding by toggle uses the "Hide" transition and keeps the stored actions and Active.
            // Toggling back shows the same question again.
            shown = false;
            GetComponent<Image>().raycastTarget = false;
            currentlyInExclusiveMode = false;
            gameObject.GetComponent<zfUGUITweener>().StartTransition("Hide");
        }
    }

    public bool HasAction1()
    {
        // This is true from the first Init onward, because nothing in this class sets Action1 back
        // to null.
        return Action1 != null;
    }
}
