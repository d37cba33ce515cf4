using System;

namespace Assets.__garvoVoVNext.Identity.IdentityManager
{
    /// <summary>
    /// When the "never more" messages of matchmaking get a close button: after Hours4 hours; 0
    /// offers none.
    /// </summary>
    [Serializable]
    public class QuitButtonSetting
    {
        public int Hours4;
    }
}
