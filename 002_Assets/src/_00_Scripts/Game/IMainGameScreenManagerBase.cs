using System;
using System.Linq;
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.BaseModel;
using UnityEngine;

namespace _00_Scripts.Game
{
    /// <summary>
    /// The game screen's base: the state every display command reads (skip animations, the last
    /// snapshot, reloading, the tutorial's lesson and step) and leaving the game for the menu.
    /// </summary>
    public class IMainGameScreenManagerBase<TSelf, TGame, TPlayer, TStats> : zfMonoBehaviourSingleton<TSelf>
        where TSelf : IMainGameScreenManagerBase<TSelf, TGame, TPlayer, TStats>
        where TGame : IBaseGame<TGame, TPlayer, TStats>
        where TPlayer : IBasePlayer<TPlayer, TStats>
        where TStats : IGameStatistics
    {
        public zfUGUITweener MenuTweener;
        public zfUGUITweener ChatTweener;

        public bool SkipAnimations { get; set; }

        /// <summary>The game as it was before the step being shown.</summary>
        public TGame LastStadium { get; set; }

        public bool Reloading { get; set; }

        private int tutorial = -1;
        private int lesson = -1;

        /// <summary>The lesson being played, -1 outside the tutorial.</summary>
        public int Tutorial
        {
            get { return tutorial; }
            set
            {
                tutorial = value;
                if (value >= 0)
                    lesson = value;
            }
        }

        public int TutorialStep { get; set; }

        public bool InTutorial { get; set; }

        /// <summary>
        /// Whether the last lesson played was finished: kept in PlayerPrefs under "Tutorial" and
        /// the lesson's number, which the tutorial menu reads to grey out finished lessons.
        /// </summary>
        public bool TutorialDone
        {
            get { return lesson >= 0 && PlayerPrefs.GetInt("Tutorial" + lesson, 0) == 1; }
            set
            {
                if (lesson >= 0)
                    PlayerPrefs.SetInt("Tutorial" + lesson, value ? 1 : 0);
            }
        }

        public string End_Reason { get; set; }

        public bool chatShown { get; set; }

        public void ToMainMenuClicked()
        {
            EndGame(false);
        }

        /// <summary>
        /// Leaves the game screen for the main menu, or for the running games when toRunning.
        /// </summary>
        public void EndGame(bool toRunning)
        {
            SkipAnimations = false;
            TopPanelManager._.ChangeState(GameState.InMenu);
            InTutorial = false;
            Tutorial = -1;
            LastStadium = default(TGame);
            ReplayManager.Instance.ToggleControls(false);
            StockpileController._.ClearPiles();
            gameObject.SetActive(false);
            GameHolderBase<TGame, TPlayer, TStats>.Instance.CurrentGameGuid = Guid.Empty;
            var menu = MenuScreenManagerBase<TGame, TPlayer, TStats>.Instance;
            if (menu == null)
                return;
            menu.gameObject.SetActive(true);
            if (toRunning)
                menu.RunningClicked();
        }

        /// <summary>
        /// Saves the open game as a local game file ("/games/&lt;id&gt;.gam"), the form the game
        /// downloader and the menu read.
        /// </summary>
        public void SaveGameCopy()
        {
            var data = GameHolderBase<TGame, TPlayer, TStats>.Instance.GetCurrentGameData();
            if (data == null)
                return;
            UnifiedIO.Directory.Create("/games");
            UnifiedIO.File.WriteText("/games/" + data.Data.Id + ".gam", JsonHelper.SerializePretty(data.Data));
        }
    }
}
