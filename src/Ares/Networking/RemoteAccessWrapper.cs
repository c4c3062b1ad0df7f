/*
 * Serializable holder for a remote instance address, user name and secret string.
 */
using System;

namespace LansaLix.Ares.Networking
{

	[Serializable]
	public class RemoteAccessWrapper
	{
		public string instanceIpAddress		= "";  
		public string userName				= "";
		public string secret				= "";
	}

}
