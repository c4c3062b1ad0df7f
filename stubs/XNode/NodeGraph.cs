// Stand-in for the xNode library: a graph of nodes, as an asset.
namespace XNode
{
    public abstract class NodeGraph : UnityEngine.ScriptableObject
    {
    }
}
