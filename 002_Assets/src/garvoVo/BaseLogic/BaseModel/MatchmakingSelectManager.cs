using _GarvoVoSharedScripts.Helpers;
using Assets.__garvoVoVNext.Identity.IdentityManager;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Game = garvoVo.Logic.SXP.Model.Game;
using Player = garvoVo.Logic.SXP.Model.Player;
using Statistics = garvoVo.Logic.SXP.Model.Statistics;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// The choice of how to find an online game: the ranked queue (the player signs in if needed
    /// and joins it; the top panel then shows him matchmaking) or a game with friends (the
    /// new-game screen in its online mode; a game on screen is left for the menu first). Init opens
    /// the panel with the queue state known (inRankedQueue) and, when online, asks the server for
    /// the player's actual state in the ranked queue.
    /// </summary>
    public class MatchmakingSelectManager : zfMonoBehaviourSingleton<MatchmakingSelectManager>
    {
        [Tooltip("The panel; this object when unset.")]
        public GameObject Panel;
        public Button RankedButton;
        public Button FriendsButton;
        public Button CloseButton;
        [Tooltip("Says whether the player waits in the ranked queue.")]
        public Text QueueStateText;

        private bool listenersAdded;

        public bool InRankedQueue { get; private set; }

        public void Init(bool inRankedQueue)
        {
            AddListeners();
            ShowQueueState(inRankedQueue);
            Shown.SetActive(true);

            var connection = zfMonoBehaviourSingleton<SRManager>.Instance;
            if (connection != null && connection.IsOnline && Assets._GarvoVoLibs.Net.Net.MatchMaking != null)
            {
                var identity = zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance;
                var prefix = identity != null ? identity.GamePrefix : null;
                NetHelpers.CheckIfUserIsInRankedQueue(prefix).Done(info =>
                    ShowQueueState(info != null && info.MatchMakingQueueRequest != null && info.MatchMakingQueueRequest.RequestedGamesCount > 0));
            }
        }

        public void Close()
        {
            Shown.SetActive(false);
        }

        /// <summary>Joins the ranked queue for one game.</summary>
        public void RankedClicked()
        {
            if (InRankedQueue)
                return;
            var identity = zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance;
            if (identity == null || MessageManager.GameHub == null)
                return;
            identity.RegisterOrLogin().Done(token =>
            {
                MessageManager.GameHub.JoinQueue(new JoinQueueSignal { GameRequestCount = 1 }).Done(reply =>
                {
                    ShowQueueState(true);
                    var topPanel = zfMonoBehaviourSingleton<TopPanelManager>.Instance;
                    if (topPanel != null)
                        topPanel.UpdateMatchmakerImage(true);
                    Close();
                });
            });
        }

        /// <summary>Opens the new-game screen for a game with friends.</summary>
        public void FriendsClicked()
        {
            Close();
            var holder = GameHolderBase<Game, Player, Statistics>.Instance;
            if (holder != null && holder.CurrentGameGuid != System.Guid.Empty)
                MessageManager.Instance.RequestBackToMenu(false);
            var menu = MenuScreenManagerBase<Game, Player, Statistics>.Instance;
            if (menu != null)
                menu.PlayClicked();
            var newGame = zfMonoBehaviourSingleton<NewGameManager>.Instance;
            if (newGame != null)
                newGame.InitCustomGame();
        }

        private void ShowQueueState(bool inRankedQueue)
        {
            InRankedQueue = inRankedQueue;
            if (RankedButton != null)
                RankedButton.interactable = !inRankedQueue;
            if (QueueStateText != null)
                QueueStateText.text = inRankedQueue ? ScriptLocalization.Get("Waiting in the ranked queue") : string.Empty;
        }

        private void AddListeners()
        {
            if (listenersAdded)
                return;
            listenersAdded = true;
            if (RankedButton != null)
                RankedButton.onClick.AddListener(RankedClicked);
            if (FriendsButton != null)
                FriendsButton.onClick.AddListener(FriendsClicked);
            if (CloseButton != null)
                CloseButton.onClick.AddListener(Close);
        }

        private GameObject Shown
        {
            get { return Panel != null ? Panel : gameObject; }
        }
    }
}
