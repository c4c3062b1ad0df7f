/*
 * One simulation frame number with the command frames collected for it. The list can be added to
 * later, and a frame can be looked up by the entity handle that owns it.
 */
using System.Collections.Generic;

namespace LansaLix.Ares.Networking
{
    public class SimFrame
    {
		/// <summary>
		/// The -1 default is always replaced, since the only constructor sets frame.
		/// </summary>
		private int                             frame           = -1;
		private List<CommandFrame>              commandFrames   = new List<CommandFrame>();

        public SimFrame(int setFrame, List<CommandFrame> addCommandFrames)
		{
			frame       = setFrame;
			// Items are copied into this frame's own list, so changes to the caller's list do not
			// show here; the CommandFrame objects themselves are shared.
			commandFrames.AddRange(addCommandFrames);
		}

        public int GetFrame()
        {
            return frame;
        }

        public void AddCommandFrame(CommandFrame addCommandFrame)
		{
			commandFrames.Add(addCommandFrame);
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that change it change this frame.
        /// </summary>
        public List<CommandFrame> GetCommandFrames()
        {
            return commandFrames;
        }

        public bool ContainsCommandFrameForClient(EntityHandle ownerEntHandle)
		{
			return (FindCommandFrameForClient(ownerEntHandle) != null);
        }

        /// <summary>
        /// A linear scan that returns the first frame whose owner matches, so if two frames share
        /// an owner the one added earlier wins; null means none. An invalid handle trips the assert
        /// but the search still runs.
        /// </summary>
        public CommandFrame FindCommandFrameForClient(EntityHandle ownerEntHandle)
		{
			Log.Assert(LogGroups.Networking, ownerEntHandle.IsValid);

			foreach (CommandFrame commandFrameCur in commandFrames)
			{
				if (commandFrameCur.GetCommandOwnerEntityHandle() == ownerEntHandle)
				{
					return commandFrameCur;
				}
			}

			return null;
        }
    }
}
