using System;

namespace garvoVo.Logic.SXP.Model
{
    /// <summary>
    /// Serializable so values can travel in messages; adding or reordering members changes the
    /// stored integer values.
    /// </summary>
    [Serializable()]
    public enum ActionCardType
    {
        StockBoom,
        StockBust,
        /// <summary>
        /// Unknown and None are placeholders in messages, not real cards.
        /// </summary>
        Unknown, // not existing action card, used only when the client only knows the id of the action,
                 // but not the type, because the id was not revealed to this client
        None,    // not an action card, used in the messages.
    }

}
