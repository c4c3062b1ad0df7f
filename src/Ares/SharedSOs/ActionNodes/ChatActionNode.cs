/*
 * Adds a chat world-state change carrying the text port's value. When debugOnly is set it adds a
 * debug chat change instead, and only in the editor.
 */
using LansaLix.SharedDataLoader;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs.ActionNodes
{
    [XNode.Node.NodeTint("#00A0A0")]
    public sealed class ChatActionNode : ActionNodeBase
    {
        public override string GetDescription()
        {
            return "Outputs the input text to the chat window. If debugOnly is flagged, will not localize the text.";
        }

        [SerializeField, Input] PortControl enter = new PortControl();
        [SerializeField, Output] PortControl exit = new PortControl();
        [SerializeField, Input] PortString text = new PortString();
        [SerializeField, Input] PortBool debugOnly = new PortBool();

        /// <summary>
        /// The entity is handed to the normal chat change; the debug branch ignores it.
        /// </summary>
        [Tooltip("If set will echo the text to the linked entity only.")]
        [ActionNodePortCanBeNull]
        [SerializeField, Input] PortEntityHandle targetEntityHandle = new PortEntityHandle();

        /// <summary>
        /// There is no preview or null-world-state check, because this method writes only to
        /// worldStateChanges.
        /// </summary>
        public override ActionNodeBase Resolve(ActionNodeMethodParameters methodParams, WorldStateChanges worldStateChanges)
        {
            var argText = GetPortString(nameof(text), methodParams);
            var targetEntity = GetPortEntityHandle(nameof(targetEntityHandle), methodParams);

            // With debugOnly set outside the editor, neither branch adds anything, so the node
            // does nothing.
            if (GetPortBool(nameof(debugOnly), methodParams))
            {
                if (CoreUtilShared.IsEditor())
                {
                    // The debug message always goes out with EntityHandle.InvalidEntity, whatever
                    // the target port holds.
                    worldStateChanges.Add(new WorldStateChangeDebugChat(argText, EntityHandle.InvalidEntity));
                }
            }
            else
            {
                // The port may be null, so targetEntity can be an unset handle here.
                worldStateChanges.Add(new WorldStateChangeChat(argText, targetEntity));
            }

            return GetExitNode();
        }
    }
}
