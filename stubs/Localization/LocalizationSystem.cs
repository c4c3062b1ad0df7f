// Stand-in for the client's localization (its string tables are Unity Localization assets, not here): a text is its key, followed by the values it fills in.
using System.Linq;

namespace LansaLix
{
    public static class LocalizationSystem
    {
        public sealed class State : State.IReadonly
        {
            public string Localize(string key, params (string name, string value)[] args)
            {
                return args.Length == 0 ? key : key + " " + string.Join(" ", args.Select(arg => $"{arg.name}={arg.value}"));
            }

            public interface IReadonly
            {
                string Localize(string key, params (string name, string value)[] args);
            }
        }
    }
}
