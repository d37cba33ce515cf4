/*
 * Gives the whole client static, settable references to its hub objects, and reads the session id
 * from SRManager.Instance on every access.
 */
using System;

namespace Assets._GarvoVoLibs.Net{
	
	public class Net {
		public static garvoVoMatchMakingHub MatchMaking { get; set; }

		public static garvoVoSocialHub Social { get; set; }

		public static garvoVoAchievementsHub Achievements { get; set; }

		public static Assets._GarvoVoLibs.Net.SignalRHubs.IGameHubBase GameBase { get; set; }

		public static garvoVoIAPHub IAP { get; set; }

		public static Guid SessionId => SRManager.Instance.SessionID;


	}
}
