using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic.garvoVoMessaging
{
    /// <summary>
    /// A message the server keeps for a player until it is handled (it comes as a
    /// ChatThreadMessage's Notification in the player's notifications thread). GamePrefix names
    /// the game it belongs to, so each game's client picks its own.
    /// </summary>
    [Serializable]
    public abstract class garvoVoNotificationBase : garvoVoMessageBase
    {
        public string GamePrefix { get; set; }
    }

    /// <summary>
    /// An invitation to a custom game another player created: who created it, the players in
    /// seat order and the game's setup data. MessageType is this type's full name,
    /// "garvoVo.BaseLogic.garvoVoMessaging.NotifyCustomTwoPlayerGameCreated", which the client
    /// compares against.
    /// </summary>
    [Serializable]
    public class NotifyCustomTwoPlayerGameCreated : garvoVoNotificationBase
    {
        public NotifyCustomTwoPlayerGameCreated()
        {
            MessageType = typeof(NotifyCustomTwoPlayerGameCreated).ToString();
        }

        public Guid CreatorID { get; set; }

        public string CreatorName { get; set; }

        public string CreatorPicture { get; set; }

        public List<PlayerIdNamePic> PlayerIdNamePics { get; set; }

        public IAdditionalGameData AdditionalGameData { get; set; }

        public override string MessageType { get; set; }
        public override Guid GameId { get; set; }
        public override Guid MessageID { get; set; }

        public override string MessageAsText()
        {
            return CreatorName + " invites to game " + GameId;
        }
    }
}
