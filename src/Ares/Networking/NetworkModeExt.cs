/*
 * Gives NetworkMode an integer index taken through a byte cast, and a shared cache of its values.
 */
using UnityCommon;

namespace LansaLix.Ares.Networking
{
	public static class NetworkModeExt
	{
		public static int GetIndex(this NetworkMode networkMode)
		{
			return (byte)networkMode;
		}

		public static EnumValuesCache<NetworkMode> Values { get; } = new EnumValuesCache<NetworkMode>();
	}
}
