/*
 * Central logging helper. Its static constructor hooks Unity's log callback, so each message Unity
 * logs is also written with a timestamp into a 250-entry ring buffer. The logging methods prefix
 * the caller's type and forward to Unity, though plain Log output appears only in debug builds.
 * TryUploadLog sends that buffer as a bug report, with platform, bundle version, build time and,
 * for local games, gzipped game JSON. When the access token is invalid and errors are not ignored,
 * it first asks the user to log in. The buffer is emptied only after a successful upload.
 */
using System;
using Promises;
using UnityEngine;
using Assets.__garvoVoVNext.Identity.IdentityManager;
using Debug = UnityEngine.Debug;

namespace _GarvoVoLibs {
	public static class Db {




		/// <summary>
		/// Filled by the log hook, read with ToString into each upload, and cleared once the server
		/// accepts one.
		/// </summary>
		private static garvoVo.BaseLogic.Helpers.LogRingBuffer<string> logqueue;

		static Db() {
			logqueue = new garvoVo.BaseLogic.Helpers.LogRingBuffer<string>(250);


			Application.logMessageReceived +=
				(condition, trace, type) =>{
														// Each entry holds the UTC time in "U" format, the
														// log type and the message; the stack trace appears
														// only for non-Log types such as warnings, errors
														// and exceptions; a "---" line ends the entry.
														logqueue.Enqueue(
															DateTime.UtcNow.ToString("U") + " "
																								+ type + Environment.NewLine
																								+ condition + Environment.NewLine + ((type != LogType.Log)? trace : string.Empty) + Environment.NewLine +
																								"---" + Environment.NewLine);
				};
		}




		public static void Log(string s, object caller = null) {

			// Plain messages are dropped outside debug builds, while LogWarning and LogError
			// always forward.
			if (ParameterHolder.IsDebugBuild()) {

				if (caller != null) {
					s = "Object: " + caller.GetType() + ": " + s;
				}


				Debug.Log(s);
			}
		}

		public static void LogWarning(string s, object caller = null) {

			if (caller != null) {
				s = "Object: " + caller.GetType() + ": " + s;
			}

			Debug.LogWarning(s);
		}




		public static void LogError(string s, object caller = null) {

			if (caller != null) {
				s = "Object: " + caller.GetType() + ": " + s;
			}

			Debug.LogError(s);
		}

		/// <summary>
		/// Logs the message and exception text as one error, then the exception itself; anything
		/// thrown while logging is swallowed, so logging cannot break the caller.
		/// </summary>
		public static void LogException(string s, Exception e, object caller = null) {
			try {
				if (caller != null) {
					s = "Object: " + caller.GetType() + ": " + s;
				}

				Debug.LogError(s + Environment.NewLine + e);
				Debug.LogException(e);
			}
			catch {
			}
		}


		public static Promise<string> TryUploadLog(Guid gameGuid, string description, string prefix, bool ignoreconnectionerror = true) {
			var def = new Deferred<string>();

			// With a valid token the upload starts at once. Otherwise the promise is rejected,
			// unless ignoreconnectionerror is false: then a yes/no panel offers RegisterOrLogin
			// and uploads after it succeeds.
			if (garvoVoIdentityManagervNext.Instance.CheckAccessTokenValid()) {
				UploadLog(gameGuid, def, description, ignoreconnectionerror, prefix);
			} else {
				if (!ignoreconnectionerror) {
					YesNoActionPanelManager.Instance.Init("Can we upload your Bugreport?",
																								() => garvoVoIdentityManagervNext.Instance.RegisterOrLogin().
																									Done(s =>{
																										UploadLog(gameGuid, def, description, ignoreconnectionerror, prefix);
																									}).Fail(s => {
																										// A login failure's text becomes the rejection
																										// reason, while declining the panel rejects with no
																										// reason.
																										def.Reject(s);
																									}), () => { def.Reject(); }, false, false);
				}
				else {
					def.Reject();
				}
			}

			return def.Promise();
		}

		private static void UploadLog(Guid gameGuid, Deferred<string> def, string description, bool ignoreerror, string prefix) {
			garvoVo.Logic.Base.garvoVoApiCommands.UploadLogApiCommand cmd = new garvoVo.Logic.Base.garvoVoApiCommands.UploadLogApiCommand {
				GameId = gameGuid,
				Log = logqueue.ToString(),
				DeviceType = Application.platform.ToString(),
				BugReport = description,
				Version = LPManager.Instance.CurrentBundleVersion.ToString(),
				Prefix = prefix,
				BuildTimeStamp = ParameterHolder.Instance.BuildTime()
			};

			//at this point the game data should be sent to the server 
			if (GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData() != null &&
					(GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().IsLocal || GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data.MetaGameInfos.GameType == garvoVo.BaseLogic.BaseModel.GameType.Local2Players)) {
				// Game data is attached only for local or two-player local games, and only when
				// Data exists.
				if (GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data != null) {
					var gamedata = Assets._GarvoVoLibs.Net.JsonHelper.SerializePretty(GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data);
					// The pretty-printed game JSON is gzip-compressed into a string with
					// BestHTTP's GZipStream helper.
					cmd.ZippedJsonLocalGame = BestHTTP.Decompression.Zlib.GZipStream.CompressString(gamedata);
				}
			}


			// Validation errors are ignored according to the caller's flag, and any failure
			// rejects with "Networkerror".
			WebServiceHelper.Instance.ApiCall<garvoVo.BaseLogic.garvoVoApiCommands.Replys.EmptyApiReply, garvoVo.Logic.Base.garvoVoApiCommands.UploadLogApiCommand>(cmd, true, "POST",
				ignorevalidationerror: ignoreerror).
				Done(() => {
					// Clearing only on success keeps the buffered entries for a later attempt if
					// the upload fails.
					logqueue.Clear();
					def.Resolve();
				}).Fail(() => { def.Reject("Networkerror"); });
		}

		/// <summary>
		/// Traces outgoing payloads in debug builds only; Log checks the same flag again.
		/// </summary>
		public static void LogSignalToServer(string obj) {
			if (ParameterHolder.IsDebugBuild()) {
				Log("Data sent: " + Environment.NewLine + obj);
			}
		}


		/// <summary>
		/// Traces incoming payloads in debug builds only, the same way as outgoing ones.
		/// </summary>
		public static void LogSignalFromServer(string obj) {
			if (ParameterHolder.IsDebugBuild()) {
				Log("Data received: " + Environment.NewLine + obj);
			}
		}
	}
}
