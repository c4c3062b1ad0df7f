/*
 * Reports run-level information through one integer port: party size, taken as the maximum player
 * count from the world generation data and read fresh on each request.
 */
using FixedPointy;
using LansaLix;
using LansaLix.Ares.WorldHandle;
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.SetupNodes;

/// <summary>
/// Carries no DisallowMultipleNodes, so a graph may hold several copies, and each one reads the
/// same world state.
/// </summary>
[NodeTint("#A0A000")]
public sealed class ActionNodeRunParams : ActionNodeBase,
    IActionNodeInteger
{
    public override string GetDescription()
    {
        return $"Returns information about the active run.";
    }
    
    public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
    {
        switch (portName)
        {
            case nameof(partySize):
                return methodParams.worldStateRo.GetWorldGenerationDBRo().GetMaxPlayerCount();
            default:
                return 0;
        }
    }

    [Output(connectionType = ConnectionType.Multiple), SerializeField] PortInteger partySize = new PortInteger();
}
