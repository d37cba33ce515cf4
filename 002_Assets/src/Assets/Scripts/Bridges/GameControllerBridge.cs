/*
 * Static pass-throughs from scripts into the game logic controller. StartGame creates a new
 * GameLogicController for each call, while Surrender, AiTakeOver and RequestEndTurn call static
 * controller methods. RequestEndTurn supplies a new SXPDummyMessageManager instead of taking one
 * from the caller.
 */
using garvoVo.BaseLogic.BaseController;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Controller;

namespace Assets.Scripts.Bridges
{
	public static class GameControllerBridge
	{
	    public static void StartGame(Game game, IMessageManagerBase mm)
		{
		    GameLogicController controller = new GameLogicController();
		    controller.StartGame(game, mm);
		}

		public static void Surrender(Game data, System.Guid surrenderid, MessageManager instance)
		{
			GameLogicController.Surrender(data, surrenderid, instance);
		}

		public static void AiTakeOver(Game data, System.Guid takeOverId, MessageManager instance)
		{
			GameLogicController.AITakeOver(data, takeOverId, instance);
		}

		public static void RequestEndTurn(Game data, System.Guid msgPlayerId)
		{
            GameLogicController.RequestEndTurn(data, msgPlayerId, new SXPDummyMessageManager());
		}
    }
}
