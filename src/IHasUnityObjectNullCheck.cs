namespace LansaLix
{
    /// <summary>
    /// Marks what may be a Unity object behind an interface, where a plain null test would miss
    /// an object the engine has destroyed (test it with IsNullOrDestroyed).
    /// </summary>
    public interface IHasUnityObjectNullCheck
    {
    }
}
