using System;
using garvoVo.Logic.Base.Identity;

namespace garvoVo.Logic.Base.Identity
{
    /// <summary>
    /// The sign-in data of an account: e-mail and password.
    /// </summary>
    [Serializable]
    public class garvoVoAccountBase
    {
        public string Email { get; set; }

        public string Password { get; set; }
    }
}

namespace garvoVo.Logic.Base.garvoVoApiCommands
{
    /// <summary>
    /// Uploads the client's recent log with a bug report: the game it concerns, the device, the
    /// client's version and build time, and (for a local game) the game itself as gzipped JSON.
    /// </summary>
    [Serializable]
    public class UploadLogApiCommand
    {
        public Guid GameId { get; set; }

        public string Log { get; set; }

        public string BugReport { get; set; }

        public string DeviceType { get; set; }

        public string Version { get; set; }

        public string Prefix { get; set; }

        public string BuildTimeStamp { get; set; }

        public byte[] ZippedJsonLocalGame { get; set; }
    }

    /// <summary>
    /// Asks whether the client's version of a game (GameUID) is still accepted.
    /// </summary>
    [Serializable]
    public class CheckVersionApiCommand
    {
        public string GameUID { get; set; }
    }
}

namespace garvoVo.BaseLogic.garvoVoApiCommands.Replys
{
    /// <summary>
    /// What a web API call answers: the reply, or on failure the error text.
    /// </summary>
    [Serializable]
    public class ApiReplyWrapper<T>
    {
        public T Reply { get; set; }

        public string ErrorVNext { get; set; }
    }

    /// <summary>
    /// The reply of a web API call that answers nothing but success.
    /// </summary>
    [Serializable]
    public class EmptyApiReply
    {
    }

    /// <summary>
    /// The reply to a MergeKeySetRequestCommand: the player's data for merging accounts.
    /// </summary>
    [Serializable]
    public class MergeKeySetReply
    {
        public AccountMergeKeySet AccountMergeKeySet { get; set; }
    }

    /// <summary>
    /// What merges another device's account into this one: the account's name and its merge key.
    /// </summary>
    [Serializable]
    public class AccountMergeKeySet
    {
        public string AccountName { get; set; }

        public string Key { get; set; }
    }
}

namespace garvoVo.BaseLogic.garvoVoApiCommands_v2
{
    /// <summary>
    /// Registers a new account for a game (GamePrefix). AlwaysNewUser: create a fresh account
    /// whatever the data, and answer its password (for tests).
    /// </summary>
    [Serializable]
    public class RegisterAccountCommand
    {
        public garvoVoAccountBase Account { get; set; }

        public bool AlwaysNewUser { get; set; }

        public string GamePrefix { get; set; }
    }
}

namespace garvoVo.BaseLogic.garvoVoApiCommands_v2.Replys
{
    /// <summary>
    /// The reply to a RegisterAccountCommand: the registered account's sign-in data.
    /// </summary>
    [Serializable]
    public class RegisterAccountReply
    {
        public garvoVoAccountBase Account { get; set; }
    }
}

namespace garvoVo.BaseLogic.Profile
{
    /// <summary>
    /// Asks the web API for the player's data for merging accounts (answered by a
    /// MergeKeySetReply).
    /// </summary>
    [Serializable]
    public class MergeKeySetRequestCommand
    {
    }
}
