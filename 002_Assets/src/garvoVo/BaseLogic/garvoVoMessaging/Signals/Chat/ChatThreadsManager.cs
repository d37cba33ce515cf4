using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using UnityEngine;
using UnityEngine.UI;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat
{
    /// <summary>
    /// The player's chat threads with friends: one row per thread (a GameChatElement from
    /// ThreadPrefab, showing the friend's name and the thread's last message, the threads with
    /// unread messages first) and the count of unread messages on the badge. Init replaces what was
    /// shown with the server's current list.
    /// </summary>
    public class ChatThreadsManager : zfMonoBehaviourSingleton<ChatThreadsManager>
    {
        [Tooltip("A row of the list; has a GameChatElement.")]
        public GameChatElement ThreadPrefab;
        public Transform ThreadsContainer;

        [Header("Unread badge")]
        public GameObject UnreadBadge;
        public Text UnreadText;

        private readonly List<GameChatElement> rows = new List<GameChatElement>();

        /// <summary>The threads shown.</summary>
        public List<ChatThreadWithFriendInfo> Threads { get; private set; } = new List<ChatThreadWithFriendInfo>();

        /// <summary>How many messages in all threads the player has not read.</summary>
        public int UnreadMessages { get; private set; }

        public void Init(List<ChatThreadWithFriendInfo> threads)
        {
            Threads = (threads ?? new List<ChatThreadWithFriendInfo>())
                .Where(thread => thread != null)
                .OrderByDescending(thread => thread.UnreadMessages > 0)
                .ThenByDescending(thread => thread.LastMessage != null ? thread.LastMessage.TimeUTC : default(System.DateTime))
                .ToList();
            UnreadMessages = Threads.Sum(thread => System.Math.Max(0, thread.UnreadMessages));

            if (UnreadBadge != null)
                UnreadBadge.SetActive(UnreadMessages > 0);
            if (UnreadText != null)
                UnreadText.text = UnreadMessages.ToString();

            foreach (var row in rows)
            {
                if (row != null)
                    Destroy(row.gameObject);
            }
            rows.Clear();
            if (ThreadPrefab == null || ThreadsContainer == null)
                return;

            foreach (var thread in Threads)
            {
                var row = Instantiate(ThreadPrefab);
                row.transform.SetParent(ThreadsContainer, false);
                row.gameObject.SetActive(true);
                var friendName = thread.FriendInfo != null ? thread.FriendInfo.DisplayName : string.Empty;
                var lastMessage = thread.LastMessage != null ? thread.LastMessage.Message : string.Empty;
                row.Init(lastMessage, friendName);
                rows.Add(row);
            }
        }
    }
}
