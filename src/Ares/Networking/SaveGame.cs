/*
 * Serializable save game id and salted hash, plus a wrapper holding one SaveGame.
 */
using System;

namespace LansaLix.Ares.Networking
{
	[Serializable]
	public sealed class SaveGame
	{
		public int    saveGameId;
		public int    saveGameSaltedHash;
    }

	public sealed class SaveGameWrapper
	{
		public SaveGame saveGame = new SaveGame();
	}
}
