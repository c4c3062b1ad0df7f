namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A character's name, stored as JSON in its character sheet.
    /// </summary>
    public sealed class CharacterIdentityWrapper
    {
        public int version;
        public string displayName;

        public CharacterIdentityWrapper(int version, string displayName)
        {
            this.version = version;
            this.displayName = displayName;
        }
    }
}
