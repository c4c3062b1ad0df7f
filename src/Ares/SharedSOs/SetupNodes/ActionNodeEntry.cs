/*
 * Marks where graph resolution starts: resolving it does no work of its own and returns whatever
 * GetExitNode gives, leaving worldStateChanges untouched.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.SetupNodes;

[NodeTint("#00A000")]
[DisallowMultipleNodes]
public sealed class ActionNodeEntry : ActionNodeBase
{
    public override string GetDescription()
    {
        return $"Every graph should have 1 ActionNodeEntry\nThis is where resolution begins.";
    }

    public override ActionNodeBase Resolve(ActionNodeMethodParameters methodParams, WorldStateChanges worldStateChanges)
    {
        return GetExitNode();
    }


    /// <summary>
    /// Override means a new connection replaces the old one, so the entry leads to at most one
    /// node.
    /// </summary>
    [Output(connectionType = ConnectionType.Override)][SerializeField] PortControl exit = new ();
}
