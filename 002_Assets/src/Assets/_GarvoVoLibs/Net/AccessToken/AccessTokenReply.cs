/*
 * Holds an access-token reply as two independently settable strings, an error and a token.
 */
namespace Assets._GarvoVoLibs.Net.AccessToken {
	public class AccessTokenReply {
		public AccessTokenReply() {
		}

		public string Error {
			get; set;
		}

		public string AccessToken {
			get; set;
		}
	}
}
