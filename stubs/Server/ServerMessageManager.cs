// Stand-in for the game server's message manager: what the rules library talks to while the server drives a game. It
// records each move as the rules library's Request*Message (player, payload, game id, a fresh message id), which the
// server stores in the game's TurnSteps and streams to the players' clients. Two behaviours: record-only, for the
// end-turn type switch, which has applied the move already; apply-then-record, for the server's AI, whose answer
// reaches the game only through this manager. While an AI decides, its own draws from the game's generator are
// undone before its move is applied, so that the clients, which replay only the recorded moves, keep the same
// generator state. The rules library's displays and interactions are not needed on the server (the no-ops of
// SXPDummyMessageManager): the server finds the awaited players in the game itself.
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Messages.Messages;
using garvoVo.Logic.SXP.Model;

namespace ServerStub
{
    internal sealed class ServerMessageManager : SXPDummyMessageManager, ISXPMessageManager
    {
        private readonly Game game;
        private readonly bool apply;
        private GeneratorState decisionStart;

        /// <param name="apply">true: Request* applies the move to the game, then records it (the AI's manager).</param>
        public ServerMessageManager(Game game, bool apply)
        {
            this.game = game;
            this.apply = apply;
        }

        /// <summary>The moves recorded, in the order they were applied.</summary>
        public List<garvoVoMessageBase> Recorded { get; } = new List<garvoVoMessageBase>();

        /// <summary>Before an AI decides: remembers the generator, so its own draws can be undone.</summary>
        public void BeginDecision()
        {
            decisionStart = GeneratorState.Of(game.RandGenerator);
        }

        /// <summary>After the AI decided: its draws after its last move are undone.</summary>
        public void EndDecision()
        {
            if (decisionStart != null)
                decisionStart.RestoreTo(game.RandGenerator);
            decisionStart = null;
        }

        /// <summary>Records the end of a turn that the server applied itself (ServerEndTurn).</summary>
        public void RecordEndTurn(Guid playerId)
        {
            Record(new RequestEndTurnMessage(playerId));
        }

        private void Record(garvoVoMessageBase message)
        {
            message.GameId = game.Id;
            message.MessageID = Guid.NewGuid();
            Recorded.Add(message);
        }

        /// <summary>An AI's move: its draws are undone, the move applied, the generator state after it kept.</summary>
        private void Apply(Action move)
        {
            if (!apply)
                return;
            if (decisionStart != null)
                decisionStart.RestoreTo(game.RandGenerator);
            move();
            if (decisionStart != null)
                decisionStart = GeneratorState.Of(game.RandGenerator);
        }

        #region Requests

        public new void RequestEndTurn(Guid playerId)
        {
            Apply(() => GameLogicController.RequestEndTurn(game, playerId, this));
            Record(new RequestEndTurnMessage(playerId));
        }

        public new void RequestCompleteIntegerList(Guid playerId, List<int> intergerList)
        {
            var copy = intergerList == null ? new List<int>() : new List<int>(intergerList);
            Apply(() => GameLogicController.RequestCompleteIntegerList(game, playerId, this, copy));
            Record(new RequestCompleteIntegerListMessage(playerId, new List<int>(copy)));
        }

        public new void RequestCompleteInteger(Guid playerId, int interger)
        {
            Apply(() => GameLogicController.RequestCompleteInteger(game, playerId, this, interger));
            Record(new RequestCompleteIntegerMessage(playerId, interger));
        }

        public new void RequestCleverChanda(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit)
        {
            Apply(() => GameLogicController.RequestCleverChanda(game, playerId, this, stockToUpgrade, stockToDiscard, discardFromSplit));
            Record(new RequestCleverChandaMessage(playerId, stockToUpgrade, stockToDiscard, discardFromSplit));
        }

        public new void RequestCrazyCramer(Guid playerId, StockType stockToMove, bool moveUp)
        {
            Apply(() => GameLogicController.RequestCrazyCramer(game, playerId, this, stockToMove, moveUp));
            Record(new RequestCrazyCramerMessage(playerId, stockToMove, moveUp));
        }

        public new void RequestMayKnowMartha(Guid playerId, Guid targetPlayer, int targetIndex)
        {
            Apply(() => GameLogicController.RequestMayKnowMartha(game, playerId, this, targetPlayer, targetIndex));
            Record(new RequestMayKnowMarthaMessage(playerId, targetPlayer, targetIndex));
        }

        #endregion
    }

    /// <summary>A saved state of the game's seeded generator.</summary>
    internal sealed class GeneratorState
    {
        private int[] seedArray;
        private int inext;
        private int inextp;

        public static GeneratorState Of(CoreClrRandom generator)
        {
            if (generator == null)
                return null;
            return new GeneratorState
            {
                seedArray = generator.SeedArray == null ? null : (int[])generator.SeedArray.Clone(),
                inext = generator.Inext,
                inextp = generator.Inextp
            };
        }

        public void RestoreTo(CoreClrRandom generator)
        {
            if (generator == null)
                return;
            generator.SeedArray = seedArray == null ? null : (int[])seedArray.Clone();
            generator.Inext = inext;
            generator.Inextp = inextp;
        }
    }
}
