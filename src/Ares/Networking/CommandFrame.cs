using System.Collections.Generic;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// One player's input and world commands for one simulation frame. Clients send them; the
    /// server makes one for a player who sent none, and one for the commands it resolved itself.
    /// </summary>
    public sealed class CommandFrame
    {
        public const int MaxWorldCommandsPerFrame = 16;

        private readonly int frame;
        private readonly InputState inputState;
        private readonly bool isTrulyMissing;
        private EntityHandle commandOwnerEntHandle;
        private readonly List<WorldCommand> worldCommands = new List<WorldCommand>();

        public CommandFrame(int setFrame, InputState setInputState)
        {
            frame = setFrame;
            inputState = setInputState;
        }

        private CommandFrame(int setFrame, InputState setInputState, bool setIsTrulyMissing) : this(setFrame, setInputState)
        {
            isTrulyMissing = setIsTrulyMissing;
        }

        /// <summary>
        /// A frame with no input for a player whose own frame has not arrived; truly missing when
        /// the player never sent it.
        /// </summary>
        public static CommandFrame CreateMissingCommandFrame(int setFrame, bool isTrulyMissing)
        {
            return new CommandFrame(setFrame, new InputState(), isTrulyMissing);
        }

        public int GetFrame() => frame;
        public InputState GetInputState() => inputState;
        public bool IsInputStateValid() => inputState.IsValid();
        public bool IsTrulyMissing() => isTrulyMissing;
        public EntityHandle GetCommandOwnerEntityHandle() => commandOwnerEntHandle;
        public void SetCommandOwnerEntityHandle(EntityHandle setCommandOwnerEntHandle) => commandOwnerEntHandle = setCommandOwnerEntHandle;
        public List<WorldCommand> GetWorldCommands() => worldCommands;

        public void AddServerWorldCommand(WorldCommand worldCommand)
        {
            worldCommands.Add(worldCommand);
        }

        /// <summary>
        /// Drops the commands past MaxWorldCommandsPerFrame, blaming the sender.
        /// </summary>
        public void RestrictNumberOfCommands()
        {
            if (worldCommands.Count > MaxWorldCommandsPerFrame)
            {
                Log.MaliciousBytesError(Logging.LogType.Error, $"Too many world commands in frame {frame} [DDI] {worldCommands.Count}, allowed {MaxWorldCommandsPerFrame}");
                worldCommands.RemoveRange(MaxWorldCommandsPerFrame, worldCommands.Count - MaxWorldCommandsPerFrame);
            }
        }

        /// <summary>
        /// Moves the commands that run between frames, rather than with this one, to
        /// nonScheduledWorldCommands, as the owner's.
        /// </summary>
        public void RemoveNonScheduledWorldCommands(EntityHandle ownerEntHandle, List<WorldCommand> nonScheduledWorldCommands)
        {
            for (int i = 0; i < worldCommands.Count; )
            {
                WorldCommand worldCommand = worldCommands[i];
                if (WorldEngine.IsNonScheduledCommand(worldCommand))
                {
                    worldCommands.RemoveAt(i);
                    if (WorldEngine.IsValidCommandFromClientPass1(worldCommand, ownerEntHandle))
                    {
                        worldCommand.SetPlayerInitiatedEntHandle(ownerEntHandle);
                        nonScheduledWorldCommands.Add(worldCommand);
                    }
                }
                else
                {
                    ++i;
                }
            }
        }
    }
}
