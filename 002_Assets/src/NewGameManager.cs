using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Model;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The new-game screen: seats (DropHandlers) that take player entries dragged or clicked in from
/// the list of players (PlayerContainer), the shuffle option and Play. A local game seats the own
/// player and an AI to start with; the list offers more AIs (each with its difficulty) and more
/// players on this device. Play starts the local game through the menu, asks the server for an
/// online game with the seated friends, or joins the ranked queue.
/// </summary>
public class NewGameManager : zfMonoBehaviourSingleton<NewGameManager>
{
    [Header("Seats and list")]
    [Tooltip("The seats in order; each has a PlayerDropHandler.")]
    public GameObject[] DropHandlers;
    public Transform PlayerContainer;
    [Tooltip("Dragged entries move here so they draw above the lists; this object when unset.")]
    public Transform DragLayer;

    [Header("Player entries")]
    [Tooltip("An entry that moves when dragged (the own player, friends).")]
    public GameObject MenuPlayerDragPrefab;
    [Tooltip("An entry that hands out copies when dragged (AI, further players on this device).")]
    public GameObject MenuPlayerCopyDragPrefab;

    [Header("Options")]
    public Toggle SuffleToggle;
    public Button PlayButton;
    [Tooltip("Hint shown in the online lobby while no friend can be invited.")]
    public GameObject PlayerInfo;

    [Header("Ranked")]
    public GameObject RankedPanel;
    public GameObject CasualPanel;

    protected GameManagerMode mode;

    private MenuPlayer[] seatedPlayers;

    /// <summary>The entry in each seat (null for an empty seat), indexed like DropHandlers.</summary>
    protected MenuPlayer[] menuPlayers
    {
        get
        {
            if (seatedPlayers == null || seatedPlayers.Length != DropHandlers.Length)
                seatedPlayers = new MenuPlayer[DropHandlers.Length];
            return seatedPlayers;
        }
    }

    /// <summary>
    /// Sets up a game on this device: the own player in the first seat and an AI in the second;
    /// the list offers an AI and a further player on this device.
    /// </summary>
    public virtual void InitLocalGame()
    {
        mode = GameManagerMode.Local;
        Clear();
        ShowRanked(false);
        if (PlayerInfo != null)
            PlayerInfo.SetActive(false);
        if (SuffleToggle != null)
            SuffleToggle.isOn = PlayerPrefs.GetInt("Shuffle", 0) == 1;

        var standardPicture = zfMonoBehaviourSingleton<ParameterHolder>.Instance.GetStandardAvatarName();

        var ownName = PlayerPrefs.GetString("ProfileName", string.Empty);
        if (ownName == string.Empty)
            ownName = ScriptLocalization.Get("Local Player");
        var own = CreatePlayer(MenuPlayerDragPrefab, true, false, 0, ownName, PlayerPrefs.GetString("ProfileImage", standardPicture));
        var ownDrag = own.GetComponent<PlayerDragHandler>();
        if (ownDrag != null)
            ownDrag.DragTriggerDir = DragTriggerDir.Horizontal;

        var ai = CreatePlayer(MenuPlayerCopyDragPrefab, false, true, 0, "AI", "AI_0");
        var otherPlayer = CreatePlayer(MenuPlayerCopyDragPrefab, false, false, 0, ScriptLocalization.Get("Player"), standardPicture);
        AddToList(ai);
        AddToList(otherPlayer);

        if (DropHandlers.Length > 0)
            SetPlayer(own, 0);
        if (DropHandlers.Length > 1)
            SetPlayer(CopyPlayer(ai), 1);
    }

    /// <summary>
    /// Sets up the lobby of an online game with friends; the game's own screen fills it.
    /// </summary>
    public virtual void InitCustomGame()
    {
        mode = GameManagerMode.Online;
        Clear();
        ShowRanked(false);
        if (PlayerInfo != null)
            PlayerInfo.SetActive(true);
        if (SuffleToggle != null)
            SuffleToggle.isOn = PlayerPrefs.GetInt("Shuffle", 0) == 1;
    }

    /// <summary>
    /// Play: a local game starts with the seated players (in shuffled order when the shuffle
    /// option is on), an online game is asked of the server, a ranked game joins the queue.
    /// </summary>
    public virtual void PlayClicked()
    {
        if (mode == GameManagerMode.Ranked)
        {
            MatchMakingManagerBase<Game, Player, Statistics>.Instance.JoinMatchMakingQueue();
            return;
        }

        var players = menuPlayers.Where(p => p != null).ToList();
        if (players.Count < 2)
        {
            Debug.LogWarning("A game needs at least two players, " + players.Count + " seated");
            return;
        }

        bool shuffle = SuffleToggle != null && SuffleToggle.isOn;
        PlayerPrefs.SetInt("Shuffle", shuffle ? 1 : 0);
        if (shuffle)
        {
            for (int i = players.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                var swap = players[i];
                players[i] = players[j];
                players[j] = swap;
            }
        }

        if (mode == GameManagerMode.Local)
            StartLocalGame(players);
        else
            CreateCustomGame(players);
    }

    /// <summary>
    /// Empties the seats and the list.
    /// </summary>
    public void Clear()
    {
        for (int seat = 0; seat < DropHandlers.Length; seat++)
        {
            if (menuPlayers[seat] != null)
                Destroy(menuPlayers[seat].gameObject);
            ClearSeat(seat);
        }
        if (PlayerContainer != null)
        {
            foreach (Transform child in PlayerContainer)
                Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Puts the player into the seat. A player coming from another seat swaps with the one
    /// sitting there; otherwise that one leaves for the list, except the own player, who moves
    /// to a free seat (without one the newcomer goes back).
    /// </summary>
    public void SetPlayer(MenuPlayer player, int seat)
    {
        if (player == null || seat < 0 || seat >= DropHandlers.Length)
        {
            Debug.LogWarning("No seat " + seat + " for a player");
            return;
        }

        int from = SeatOf(player);
        var occupant = menuPlayers[seat];
        if (occupant != null && occupant != player)
        {
            if (from >= 0)
            {
                Place(occupant, from);
            }
            else if (occupant.IsOwnPlayer)
            {
                int free = FirstFreeSeat();
                if (free < 0)
                {
                    RemovePlayer(player);
                    return;
                }
                Place(occupant, free);
            }
            else
            {
                RemovePlayer(occupant);
            }
        }
        else if (from >= 0 && from != seat)
        {
            ClearSeat(from);
        }

        Place(player, seat);
    }

    /// <summary>
    /// Takes the player out of its seat: copies are removed, others go back to the list. The own
    /// player stays seated.
    /// </summary>
    public void RemovePlayer(MenuPlayer player)
    {
        int seat = SeatOf(player);
        if (seat >= 0)
        {
            if (player.IsOwnPlayer)
            {
                Place(player, seat);
                return;
            }
            ClearSeat(seat);
        }

        var copyHandler = player.GetComponent<PlayerCopyDragHandler>();
        if (copyHandler != null && copyHandler.IsCopy)
        {
            Destroy(player.gameObject);
            return;
        }
        MoveToList(player);
    }

    /// <summary>
    /// A copy of a list entry (an AI, a further player on this device) for a seat.
    /// </summary>
    public MenuPlayer CopyPlayer(MenuPlayer original)
    {
        var copy = Instantiate(original.gameObject).GetComponent<MenuPlayer>();
        copy.Init(original.IsOwnPlayer, original.IsAI, original.Difficulty, original.PlayerName, original.FriendInfo, original.PictureName);
        var handler = copy.GetComponent<PlayerCopyDragHandler>();
        if (handler != null)
        {
            handler.IsCopy = true;
            handler.DragTriggerDir = DragTriggerDir.Both;
            // The original may be in the middle of the drag that asked for this copy.
            handler.DragState = DragState.Waiting;
        }
        return copy;
    }

    /// <summary>The seat the player sits in, -1 when it sits in none.</summary>
    public int SeatOf(MenuPlayer player)
    {
        return Array.IndexOf(menuPlayers, player);
    }

    public void EnterRankedClicked()
    {
        mode = GameManagerMode.Ranked;
        ShowRanked(true);
    }

    public void ExitRankedClicked()
    {
        mode = GameManagerMode.Online;
        ShowRanked(false);
    }

    /// <summary>
    /// A click on an entry: one in the list takes the first free seat (entries that hand out
    /// copies send a copy), a seated one leaves its seat.
    /// </summary>
    protected void PlayerClicked(GameObject entry)
    {
        var player = entry.GetComponent<MenuPlayer>();
        if (player == null)
            return;
        if (SeatOf(player) >= 0)
        {
            RemovePlayer(player);
            return;
        }

        int free = FirstFreeSeat();
        if (free < 0)
            return;
        var copyHandler = entry.GetComponent<PlayerCopyDragHandler>();
        if (copyHandler != null && !copyHandler.IsCopy)
            player = CopyPlayer(player);
        SetPlayer(player, free);
    }

    private void StartLocalGame(List<MenuPlayer> players)
    {
        var parameters = zfMonoBehaviourSingleton<ParameterHolder>.Instance;
        var aiHolder = AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance;
        var seats = new List<PlayerIdNamePic>();
        var aiPlayers = new List<Guid>();
        var localPlayers = new List<Guid>();
        var usedNames = new HashSet<string>();
        int nextAIName = 0;

        for (int seat = 0; seat < players.Count; seat++)
        {
            var player = players[seat];
            var id = Guid.NewGuid();
            string playerName;
            string picture;

            if (player.IsAI)
            {
                // AI names come from ParameterHolder.AINames with the difficulty in brackets
                // (ParameterHolder.TrimAIName takes it off again); the picture is "AI_" and the
                // name's index.
                int nameIndex = NextFreeAIName(parameters.AINames, usedNames, ref nextAIName);
                string baseName = nameIndex >= 0 ? parameters.AINames[nameIndex] : "AI " + (seat + 1);
                string difficulty = parameters.AIDifficulties != null && player.Difficulty < parameters.AIDifficulties.Length
                    ? parameters.AIDifficulties[player.Difficulty]
                    : "AI";
                playerName = baseName + " (" + difficulty + ")";
                picture = "AI_" + Math.Max(nameIndex, 0);
                usedNames.Add(baseName);
                aiPlayers.Add(id);
                if (aiHolder != null && seat < aiHolder.SelectedAIIndex.Length)
                    aiHolder.SelectedAIIndex[seat] = player.Difficulty;
            }
            else
            {
                playerName = player.PlayerName;
                // Several players on this device share the entry's name; they are numbered.
                for (int n = 2; usedNames.Contains(playerName); n++)
                    playerName = player.PlayerName + " " + n;
                picture = player.PictureName;
                usedNames.Add(playerName);
                localPlayers.Add(id);
            }

            seats.Add(new PlayerIdNamePic { Id = id, Name = playerName, ImageUrl = picture });
        }

        var menu = MenuScreenManagerBase<Game, Player, Statistics>.Instance;
        if (menu == null)
        {
            Debug.LogError("No menu to start the local game");
            return;
        }
        menu.StartLocalGame(GameType.Local2Players, seats, aiPlayers.ToArray(), localPlayers.ToArray(), 0);
    }

    /// <summary>The seated players by their accounts (an AI without one), in seat order; 0 minutes: the server's turn time.</summary>
    private void CreateCustomGame(List<MenuPlayer> players)
    {
        var seats = players.Select(p => new PlayerIdNamePic { Id = p.IsAI ? Guid.Empty : p.FriendInfo.garvoVoAccountID, Name = p.PlayerName, ImageUrl = p.PictureName }).ToList();
        MenuScreenManagerBase<Game, Player, Statistics>.Instance.StartCustomGame(seats, 0);
    }

    private static int NextFreeAIName(string[] names, HashSet<string> usedNames, ref int next)
    {
        if (names == null)
            return -1;
        while (next < names.Length)
        {
            int index = next++;
            if (!usedNames.Contains(names[index]))
                return index;
        }
        return -1;
    }

    private MenuPlayer CreatePlayer(GameObject prefab, bool isOwnPlayer, bool isAI, int difficulty, string playerName, string picture)
    {
        var player = Instantiate(prefab).GetComponent<MenuPlayer>();
        player.Init(isOwnPlayer, isAI, difficulty, playerName, new FriendInfo { DisplayName = playerName, IsAI = isAI, ProfilePicUrl = picture }, picture);
        return player;
    }

    private void AddToList(MenuPlayer player)
    {
        MoveToList(player);
        var button = player.GetComponent<Button>();
        if (button != null)
            button.onClick.AddListener(() => PlayerClicked(player.gameObject));
    }

    private void MoveToList(MenuPlayer player)
    {
        player.transform.SetParent(PlayerContainer, false);
        player.transform.localPosition = Vector3.zero;
        player.transform.localScale = Vector3.one;
        player.transform.localRotation = Quaternion.identity;
    }

    private void Place(MenuPlayer player, int seat)
    {
        menuPlayers[seat] = player;
        var slot = DropHandlers[seat];
        player.transform.SetParent(slot.transform, false);
        player.transform.localPosition = Vector3.zero;
        player.transform.localScale = Vector3.one;
        player.transform.localRotation = Quaternion.identity;

        var drop = slot.GetComponent<PlayerDropHandler>();
        if (drop != null)
        {
            drop.Content = player.gameObject;
            drop.CheckContent();
        }
        UpdatePlayButton();
    }

    private void ClearSeat(int seat)
    {
        menuPlayers[seat] = null;
        var drop = DropHandlers[seat].GetComponent<PlayerDropHandler>();
        if (drop != null)
        {
            drop.Content = null;
            drop.CheckContent();
        }
        UpdatePlayButton();
    }

    private int FirstFreeSeat()
    {
        for (int seat = 0; seat < menuPlayers.Length; seat++)
        {
            if (menuPlayers[seat] == null)
                return seat;
        }
        return -1;
    }

    private void UpdatePlayButton()
    {
        if (PlayButton != null)
            PlayButton.interactable = mode == GameManagerMode.Ranked || menuPlayers.Count(p => p != null) >= 2;
    }

    private void ShowRanked(bool ranked)
    {
        if (RankedPanel != null)
            RankedPanel.SetActive(ranked);
        if (CasualPanel != null)
            CasualPanel.SetActive(!ranked);
        UpdatePlayButton();
    }
}
