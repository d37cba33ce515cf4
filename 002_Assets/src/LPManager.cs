/*
 * Routes incoming stream messages to handlers that are registered for their exact runtime type,
 * and handles login and logout by delegating to the SRManager and ProfileRepo singletons. Callers
 * register with AddListener, messages arrive through HandleMessage, and RemoveListener drops a
 * type's entry once its last handler is gone. The listeners dictionary is the state these calls
 * share. Awake logs the configured versions before running the base singleton setup.
 */
using System;
using System.Collections.Generic;
using BestHTTP.SignalR.Messages;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using System.Linq;
using Promises;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic;
using AsmodeeNet.Foundation;
using Assets._GarvoVoLibs.Net;
using _GarvoVoLibs;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Provides stream based communication with localplay
/// </summary>
///
public class LPManager : zfMonoBehaviourSingleton<LPManager> {
	public int CurrentBundleVersion;
	public int CurrentddNetVersion;


	private bool isPolling;

	private bool wrongVersion = false;
	public Guid CurrentGameID;

	/// <summary>
	/// Maps a message's exact runtime type to one combined multicast handler, so a subclass of a
	/// registered type gets no match.
	/// </summary>
	private readonly Dictionary<Type, EventHandler<FeedMessageArgs>> listeners = new Dictionary<Type, EventHandler<FeedMessageArgs>>();

	private bool sending = false;
	private bool loadtest = false;
	public bool CurrentGameIsLocal = true;
	private DateTime lastSent;


	public class FeedMessageArgs : EventArgs {
		public object Message { get; set; }

		public bool Priority { get; set; }
	}

	/// <summary>
	/// If a conversion throws, a quit prompt is shown and the exception is rethrown, which skips
	/// base.Awake.
	/// </summary>
	protected override void Awake() {
		Db.Log("LPManager awake start. CurrentBundleversion: " + CurrentBundleVersion);
		try {
			var bundlevers = Convert.ToDouble(CurrentBundleVersion);
			var ddNetVersion = Convert.ToInt32(CurrentddNetVersion);
		}
		catch (Exception) {

			YesNoActionPanelManager.Instance.Init("Bundle or garvovo version not set", () => Application.Quit(), () => Application.Quit(), true, false);
			throw;
		}
		Db.Log("LPManager awake End. CurrentBundleversion: " + CurrentBundleVersion + " currentddnetversion: " + CurrentddNetVersion);
		base.Awake();
	}


	/// <summary>
	/// Lookup uses GetType, so dispatch is by exact type. A message of an unregistered type is only
	/// logged and then dropped. Priority is passed through unchanged for handlers to read.
	/// </summary>
	public void HandleMessage(object concreteStreamMessage, bool priority = false) {
		if (listeners.ContainsKey(concreteStreamMessage.GetType())) {
			listeners[concreteStreamMessage.GetType()].Invoke(this, new FeedMessageArgs {
				Message = concreteStreamMessage,
				Priority = priority,
			});
		}
		else {
			Db.Log("Message type: " + concreteStreamMessage.GetType() + " received but no listeners registered.");
		}
	}

	public void Logout() {
		zfMonoBehaviourSingleton<SRManager>.Instance.Logout();
		zfMonoBehaviourSingleton<ProfileRepo>.Instance.Logout();
        if (ParameterHolder.Instance.IsAsmodee)
            CoreApplication.Instance.OAuthGate.LogOut();
	}

	public Promise<string> Login() {

		return zfMonoBehaviourSingleton<SRManager>.Instance.Connect();
	}


	public void OnDisable() {
		// Keys are copied to a list first because assigning dictionary entries while enumerating
		// Keys directly would invalidate the enumerator.
		var keysList = listeners.Keys.ToList();

		foreach (var key in keysList) {
			listeners[key] = null;
		}
	}

	public void RemoveListener(Type listento, EventHandler<FeedMessageArgs> handler) {
		if (listeners.ContainsKey(listento)) {
			listeners[listento] -= handler;
			// Removing the emptied entry keeps ContainsKey meaning "has handlers" for
			// HandleMessage and AddListener.
			if (listeners[listento] == null)
				listeners.Remove(listento);
		}
	}

	/// <summary>
	/// Adding the same handler twice makes it run twice for each message.
	/// </summary>
	public void AddListener(Type listento, EventHandler<FeedMessageArgs> handler) {
		if (!listeners.ContainsKey(listento)) {
			listeners[listento] = handler;
		}
		else {
			listeners[listento] = listeners[listento] += handler;
		}
	}
}
