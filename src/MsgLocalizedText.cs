namespace LansaLix
{
    /// <summary>
    /// The texts a chat or notification message can carry, localized by each receiver.
    /// </summary>
    public enum MsgLocKey
    {
        AlreadyBeenInvited,
        AlreadyInAnotherParty,
        CannotAcceptInvite,
        CannotJoinYourAtheneum,
        DidntAcceptInvite,
        DidntJoinParty,
        InviteSent,
        InvitesNotAllowed,
        InvitesOnlyAllowedInHub,
        IsInARun,
        KickedPlayerFromParty,
        NotLoggedIntoAWorld,
        PartyNameOnlySetByLeader,
        PartyNameOnlySetInHub,
        PartyRenameFailed,
        PartyRenamed,
        PlayerNotFound,
        PlayerNotInParty,
        PlayerPings,
        RemovingAPlayerOnlyByLeader,
        RemovingAPlayerOnlyInParty,
        TierCantBeSet,
        TierOnlyAdjustedByLeader,
        TierOnlyWhenAbove,
        YouCannotLeaveParty,
    }

    /// <summary>
    /// The named values a localized text fills in.
    /// </summary>
    public enum MsgLocArg
    {
        PlayerName,
        OtherPlayerName,
        PartyName,
        DifficultyName,
        AbilityName,
    }

    public static class MsgLocExtensions
    {
        /// <summary>
        /// The string-table key of the text.
        /// </summary>
        public static string GetKey(this MsgLocKey key)
        {
            return key.ToString();
        }

        /// <summary>
        /// The name the texts use for the value, in camel case: PlayerName is playerName.
        /// </summary>
        public static string GetArgName(this MsgLocArg arg)
        {
            string name = arg.ToString();
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }

    /// <summary>
    /// A text by string-table key, with the values it fills in; a value may itself be a
    /// localized text.
    /// </summary>
    public sealed class MsgLocalizedText
    {
        public string Key { get; private set; }
        public MsgLocalizedTextArg[] Args { get; private set; }

        public static MsgLocalizedText Create(MsgLocKey key, MsgLocArg arg, string value)
        {
            return Create(key, MsgLocalizedTextArg.CreateArg(arg, value));
        }

        public static MsgLocalizedText Create(MsgLocKey key, params MsgLocalizedTextArg[] args)
        {
            return new MsgLocalizedText { Key = key.GetKey(), Args = args };
        }

        public static MsgLocalizedText Create(string key)
        {
            return new MsgLocalizedText { Key = key, Args = new MsgLocalizedTextArg[0] };
        }
    }

    public sealed class MsgLocalizedTextArg
    {
        public MsgLocArg Arg { get; private set; }
        public string Value { get; private set; }
        public MsgLocalizedText Text { get; private set; }

        public static MsgLocalizedTextArg CreateArg(MsgLocArg arg, string value)
        {
            return new MsgLocalizedTextArg { Arg = arg, Value = value };
        }

        public static MsgLocalizedTextArg CreateArg(MsgLocArg arg, MsgLocalizedText text)
        {
            return new MsgLocalizedTextArg { Arg = arg, Text = text };
        }
    }
}
