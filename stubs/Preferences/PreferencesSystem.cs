// Stand-in for the client's preferences (the settings store is not here): the values set, kept for the session.
namespace LansaLix
{
    public static class PreferencesSystem
    {
        public sealed class State
        {
            public const int SOLO_RANK_OVERRIDE_NOT_SET = -1;

            public int SoloRankOverride { get; set; } = SOLO_RANK_OVERRIDE_NOT_SET;
            public AccessibilitySettings AccessibilitySettings { get; set; } = new AccessibilitySettings();
        }
    }
}
