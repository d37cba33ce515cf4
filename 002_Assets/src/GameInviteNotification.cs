using garvoVo.Logic.SXP.Model;

/// <summary>
/// The invitation toast of this game: the generic invitation closed over this game's types, so
/// that it can be placed in a scene.
/// </summary>
public class GameInviteNotification : GameInviteNotificationBase<Game, Player, Statistics>
{
}
