/*
 * Singleton that fetches account profiles and friend lists from the social service and converts
 * every last-online time to UTC. The caller's own friend list is cached in _friends for three
 * minutes, and concurrent requests share one pending Deferred until it settles. Push
 * notifications, AddFriend and RemoveFriend edit the cached dictionary through MyFriends, and
 * Logout resets the cache. MyFriends requests friends for AccountInformationHolder.Instance.Id,
 * which MyProfile sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _GarvoVoLibs;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.Profile;
using garvoVo.Logic.Base.garvoVoMessaging;
using Promises;
using UnityEngine;


public class ProfileRepo : zfMonoBehaviourSingleton<ProfileRepo>
{
	/// <summary>
	/// MinValue makes the first MyFriends call fetch from the network.
	/// </summary>
	private DateTime lastMyFriendsget = DateTime.MinValue;
	private TimeSpan myFriendsGetSpan = TimeSpan.FromMinutes(3);

	private bool listenersInitialized = true;
	/// <summary>
	/// Keyed by account id. It is null until the first successful fetch, and the same instance is
	/// handed to every MyFriends consumer.
	/// </summary>
	private Dictionary<Guid, FriendInfo> _friends;
	/// <summary>
	/// Non-null from creation until settlement; its Always callback resets it so the next call
	/// starts fresh.
	/// </summary>
	private Deferred<Dictionary<Guid, FriendInfo>> friendsPromise;

	public Promise<garvoVoAccountInfo> MyProfile
	{
		get
		{
			Deferred<garvoVoAccountInfo> def = new Deferred<garvoVoAccountInfo>();
			Assets._GarvoVoLibs.Net.Net.Social.MyProfile(new EmptySignal())
				.Done(signal =>
				{
					ConvertLastOnlineToUTC(signal.AccountInfo.GamesInfo);
					AccountInformationHolder.Instance.Id = signal.AccountInfo.garvoVoId;
					def.Resolve(signal.AccountInfo);
				})
				.Fail(signal => { def.Reject(); });
			return def.Promise();
		}
	}

	public Promise<garvoVoAccountInfo> Profile(Guid id)
	{
		Deferred<garvoVoAccountInfo> def = new Deferred<garvoVoAccountInfo>();
		Assets._GarvoVoLibs.Net.Net.Social.Profile(new GuidSignal(id))
			.Done(signal =>
			{
				ConvertLastOnlineToUTC(signal.AccountInfo.GamesInfo);

				// A refreshed profile also updates the matching cached friend's name, games info
				// and picture in place.
				if (_friends != null && _friends.ContainsKey(id))
				{
					FriendInfo fr = _friends[id];
					garvoVoAccountInfo newData = signal.AccountInfo;
					fr.DisplayName = newData.DisplayName;
					fr.GamesInfo = newData.GamesInfo;
					fr.ProfilePicUrl = newData.ProfilePicUrl;
				}
				def.Resolve(signal.AccountInfo);

			})
			.Fail(signal => { def.Reject(); });
		return def.Promise();
	}
	public Promise<Dictionary<Guid, FriendInfo>> Friends(Guid id)
	{
		Deferred<Dictionary<Guid, FriendInfo>> def = new Deferred<Dictionary<Guid, FriendInfo>>();
		// The caller's own id is served from the cached MyFriends; other ids always go to the
		// network and are not cached. ToDictionary throws if two friends share an account id.
		if(id == AccountInformationHolder.Instance.Id)
		{
			return MyFriends;
		}
		
		Assets._GarvoVoLibs.Net.Net.Social.Friends(new GuidSignal(id))
			.Done(signal =>
			{
				foreach(var fi in signal.Friends)
				{
					ConvertLastOnlineToUTC(fi.GamesInfo);
				}

				var fd = signal.Friends.ToDictionary(info => info.garvoVoAccountID, info => info);
				def.Resolve(fd);
			})
			.Fail(signal =>
			{
				def.Reject();
				Db.Log("Error in garvoVoFriendNotificationManager on ApiCall: " + signal.Error, null);
			});
		return def.Promise();
	}

	public Promise<Dictionary<Guid, FriendInfo>> MyFriends
	{
		get
		{
			if (friendsPromise == null)
			{
				friendsPromise = new Deferred<Dictionary<Guid, FriendInfo>>();
				friendsPromise.Always(() => friendsPromise = null);
			}
			else
			{
				// A call made while a request is pending returns that same promise, so two quick
				// callers trigger only one network request.
				return friendsPromise.Promise();
			}

			Promise<Dictionary<Guid, FriendInfo>> ret = friendsPromise.Promise();
			// The cache counts as fresh when it exists and was fetched under three minutes ago. If
			// it was fetched two minutes earlier, _friends is returned; at three minutes or more
			// it is refetched.
			if (_friends != null && DateTime.UtcNow - lastMyFriendsget < myFriendsGetSpan)
			{
				friendsPromise.Resolve(_friends);
			}
			else
			{
				Guid id = AccountInformationHolder.Instance.Id;
				Assets._GarvoVoLibs.Net.Net.Social.Friends(new GuidSignal(id))
					.Done(signal =>
					{
						lastMyFriendsget = DateTime.UtcNow;
						foreach (FriendInfo fi in signal.Friends)
						{
							ConvertLastOnlineToUTC(fi.GamesInfo);
						}

						_friends = signal.Friends.ToDictionary(info => info.garvoVoAccountID, info => info);

						friendsPromise.Resolve(_friends);
					})
					.Fail(signal =>
					{
						friendsPromise.Reject();
						Db.Log("Error in garvoVoFriendNotificationManager on ApiCall: " + signal.Error, null);
					});
			}

			return ret;
		}
	}

	private void Start()
	{
		RegisterListeners();
	}

	private void RegisterListeners()
	{
		// Each listener goes through MyFriends, so a stale cache is refetched first and the change
		// is applied to the new dictionary.
		LPManager.Instance.AddListener(typeof(NotifyFriendRequest), (sender, args) =>
		{
			NotifyFriendRequest msg = (NotifyFriendRequest) args.Message;
			MyFriends.Done(infos =>
			{
				infos[msg.FriendInfo.garvoVoAccountID] = msg.FriendInfo;
			});
		});

		LPManager.Instance.AddListener(typeof(NotifyFriendRequestAnswer), (sender, args) =>
		{
			NotifyFriendRequestAnswer msg = (NotifyFriendRequestAnswer) args.Message;
			// An accepted request adds or replaces the entry; a declined one removes it.
			if (msg.FriendInfo.AcceptedOther)
			{
				MyFriends.Done(infos => { infos[msg.FriendInfo.garvoVoAccountID] = msg.FriendInfo; });
			}
			else
			{
				MyFriends.Done(infos => { infos.Remove(msg.FriendInfo.garvoVoAccountID); });
			}
		});

		LPManager.Instance.AddListener(typeof(NotifyRemovedFromFriendList), (sender, args) =>
		{
			NotifyRemovedFromFriendList msg = (NotifyRemovedFromFriendList) args.Message;
			MyFriends.Done(infos => { infos.Remove(msg.FriendInfo.garvoVoAccountID); });
		});

		LPManager.Instance.AddListener(typeof(NotifyFriendSettingsUpdate), (sender, args) =>
		{
			NotifyFriendSettingsUpdate msg = (NotifyFriendSettingsUpdate) args.Message;
			MyFriends.Done(infos => { infos[msg.FriendInfo.garvoVoAccountID] = msg.FriendInfo; });
		});
	}

	public void RemoveFriend(Guid id)
	{
		MyFriends.Done(infos =>
		{
			infos.Remove(id);
		});
	}

	public void AddFriend(FriendInfo fi)
	{
		MyFriends.Done(infos =>
		{
			infos[fi.garvoVoAccountID] = fi;
		});
	}

	private static void ConvertLastOnlineToUTC(GamesInfo gi)
	{
		gi.LastOnlineGlobalUTC = gi.LastOnlineGlobalUTC.ToUniversalTime();
		// Entries are copied to a list first, because assigning into the dictionary while
		// enumerating it would throw.
		var list = gi.LastOnlineSpecificGameUTC.Select(pair => pair).ToList();
		foreach (KeyValuePair<string, DateTime> loc in list)
		{
			gi.LastOnlineSpecificGameUTC[loc.Key] = loc.Value.ToUniversalTime();
		}
	}

	public void Logout()
	{
		friendsPromise = null;
		lastMyFriendsget = DateTime.MinValue;
		// The dictionary is cleared in place, so anyone holding it sees it empty. The reset
		// timestamp forces the next MyFriends call to fetch.
		_friends?.Clear();
	}
}
