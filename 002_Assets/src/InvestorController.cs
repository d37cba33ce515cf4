/*
 * Plays an announcement panel for one investor type on a shared tween and returns a promise for
 * the end of it. Panels are activated one at a time.
 */
using Assets._GarvoVoSharedScripts.Helpers;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class InvestorController : zfMonoBehaviourSingleton<InvestorController> {

    [SerializeField]
    private GameObject[] Investors;

    [SerializeField]
    private zfUGUITweener tween;

    /// <summary>
    /// None has no announcement panel, so passing it only plays the exit; any other type indexes
    /// Investors by its enum value.
    /// </summary>
    public Promises.Promise Show(InvestorType investor, bool stay = false) {
        var def = new Promises.Deferred();
        // All panels are deactivated first, so at most one is active after this call.
        for (int i = 0; i < Investors.Length; i++) {
            Investors[i].SetActive(false);
        }
        if (investor == InvestorType.None) {
            tween.StartTransition("Exit", () => {
                def.Resolve();
            });
        } else {
            Investors[(int)investor].SetActive(true);

            MonoBehaviourSingleton<SoundManager>.Instance.Play("InvestorAnnouncement");

            tween.StartTransition("Enter", () => {
                // Without stay, the panel holds for GUIMovementDuration and then exits before the
                // promise resolves. With stay, the promise resolves as soon as the enter ends, and
                // the panel remains until Hide or another Show.
                if (!stay) {
                    Run.After(zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration, () => {
                        tween.StartTransition("Exit", () => {
                            def.Resolve();
                        });
                    });
                } else {
                    def.Resolve();
                }
            });
        }
        return def.Promise();
    }

    /// <summary>
    /// Plays the exit without resolving any promise.
    /// </summary>
    public void Hide() {
        tween.StartTransition("Exit");
    }
    
}
