namespace LansaLix.SharedDataLoader.XNode
{
    /// <summary>
    /// The xNode names (the port attributes and their enums, the node attributes) for the files
    /// shared with the server, which name them under this namespace.
    /// </summary>
    public abstract class Node : global::XNode.Node
    {
    }
}
