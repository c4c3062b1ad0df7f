// Stand-in for the Ink runtime (inkle's narrative scripting library, not served here): a story object; nothing is run.
namespace Ink.Runtime
{
    public partial class Story
    {
    }
}
