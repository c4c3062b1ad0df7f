// Stand-in for the client's accessibility settings (the settings store is not here): the values set.
namespace LansaLix
{
    public sealed class AccessibilitySettings
    {
        public bool isScreenShakeDisabled;
    }
}
