using System;
using System.Collections.Generic;
using _GarvoVoSharedScripts.Commands.Interactions;
using _GarvoVoSharedScripts.Helpers;
using Assets.Scripts.Commands;
using Assets.Scripts.Commands.Displays;
using Assets.Scripts.Commands.Requests;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using Promises;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace _GarvoVoSharedScripts.MessageManagerNamespace
{
    /// <summary>
    /// The client's command queue. Displays (what the logic did, and its questions to the
    /// players) come first, then interactions (moves to apply), then requests (moves to send).
    /// One command runs at a time, each after the previous command's promise settled; a rejected
    /// or throwing command is logged and the queue goes on. A display that has run is asked for
    /// its history entry. At start it sets up the game's own references and listeners.
    /// </summary>
    public class ClientMessageManagerBase<TGame, TPlayer, TStats, TSelf> : zfMonoBehaviourSingleton<TSelf>
        where TGame : IBaseGame<TGame, TPlayer, TStats>
        where TPlayer : IBasePlayer<TPlayer, TStats>
        where TStats : IGameStatistics
        where TSelf : ClientMessageManagerBase<TGame, TPlayer, TStats, TSelf>
    {
        private readonly Queue<ICommand> displays = new Queue<ICommand>();
        private readonly Queue<ICommand> interactions = new Queue<ICommand>();
        private readonly Queue<ICommand> requests = new Queue<ICommand>();
        private bool running;
        private bool pumping;

        /// <summary>
        /// Signals of the local players' moves in an online game, sent to the server with the
        /// end of the turn.
        /// </summary>
        public List<IddNetSignal> QueuedServerMessages { get; set; } = new List<IddNetSignal>();

        protected virtual void Start()
        {
            SetSpecificGameReferences();
            RegisterListeners();
        }

        protected virtual void SetSpecificGameReferences()
        {
        }

        protected virtual void RegisterListeners()
        {
        }

        public virtual Assets._GarvoVoLibs.Net.SignalRHubs.IGameHubBase GetGameHub()
        {
            return null;
        }

        public void TryDisplay(ICommand command)
        {
            displays.Enqueue(command);
            Pump();
        }

        public void TryInteraction(ICommand command)
        {
            interactions.Enqueue(command);
            Pump();
        }

        public void TryRequest(ICommand command)
        {
            requests.Enqueue(command);
            Pump();
        }

        public bool AreQueuesEmpty()
        {
            return displays.Count == 0 && interactions.Count == 0 && requests.Count == 0;
        }

        private ICommand Next(out bool display)
        {
            display = displays.Count > 0;
            if (display) return displays.Dequeue();
            if (interactions.Count > 0) return interactions.Dequeue();
            if (requests.Count > 0) return requests.Dequeue();
            return null;
        }

        /// <summary>
        /// Runs queued commands until one is still pending or none is left. A command that
        /// settles later starts the queue again from its callback; one that settles at once lets
        /// this loop go on, so a long run of synchronous commands doesn't deepen the stack.
        /// </summary>
        private void Pump()
        {
            if (pumping) return;
            pumping = true;
            try
            {
                ICommand command;
                while (!running && (command = Next(out var display)) != null)
                {
                    running = true;
                    Promise<Exception> promise;
                    try
                    {
                        promise = command.Execute();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(command.GetType().Name + " failed: " + e);
                        running = false;
                        continue;
                    }
                    promise.Fail(e => Debug.LogError(command.GetType().Name + " was rejected: " + e))
                           .Done(() =>
                           {
                               // A display that has run adds its history entry, as the reload manager adds it.
                               try
                               {
                                   if (display) command.MessageAsString();
                               }
                               catch (Exception e)
                               {
                                   Debug.LogError(command.GetType().Name + " history failed: " + e);
                               }
                           })
                           .Always(() =>
                           {
                               running = false;
                               Pump();
                           });
                }
            }
            finally
            {
                pumping = false;
            }
        }

        public void RequestBackToMenu(bool toRunning)
        {
            TryRequest(new RequestBackToMenuCommand(toRunning));
        }

        public void RequestChangeGame(Guid gameId)
        {
            TryRequest(new RequestChangeGameCommand(gameId));
        }

        /// <summary>The open game's surrender: sent to the server for an online game, then shown.</summary>
        public void RequestSurrender(Guid surrenderId, Guid gameId)
        {
            TryRequest(new RequestSurrenderCommand(surrenderId, gameId));
        }

        public void DisplaySurrender(Guid surrenderId, Guid gameId)
        {
            TryDisplay(new DisplaySurrenderCommand(surrenderId, gameId));
        }

        public void DisplayReplayGame(GameReplayData data)
        {
            TryDisplay(new DisplayReplayGameCommand(data));
        }

        public void InteractionAdvanceReplay()
        {
            TryInteraction(new InteractionAdvanceReplayCommand());
        }

        /// <summary>
        /// Adds a game (a downloaded or saved one) to the holder as a game of this device, every
        /// human seat local and every AI seat played here, and opens it.
        /// </summary>
        public void AddLocalGameForDebugging(TGame game)
        {
            GameHolderBase<TGame, TPlayer, TStats>.Instance.Games[game.Id] = LocalGames.Held<TGame, TPlayer, TStats>(game);
            MenuScreenManagerBase<TGame, TPlayer, TStats>.Instance.ReloadGame(game);
        }

        /// <summary>
        /// Drops every queued command and loads the game scene afresh.
        /// </summary>
        public void RestartApp()
        {
            displays.Clear();
            interactions.Clear();
            requests.Clear();
            QueuedServerMessages.Clear();
            SceneManager.LoadScene("game");
        }
    }
}
