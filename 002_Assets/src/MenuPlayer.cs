using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player entry on the new-game screen, in the list to choose from or in a seat: the own
/// player, a friend or another player on this device, or an AI with its difficulty (one of
/// ParameterHolder.AIDifficulties, switched with the difficulty button). FriendInfo says who the
/// entry stands for.
/// </summary>
public class MenuPlayer : MonoBehaviour
{
    public Text NameText;
    public RawImage Avatar;

    [Header("AI only")]
    public GameObject DifficultyPanel;
    public Text DifficultyText;

    public FriendInfo FriendInfo { get; set; }

    public bool IsOwnPlayer { get; private set; }

    public bool IsAI { get; private set; }

    /// <summary>Index into ParameterHolder.AIDifficulties (and the AI holder's AIs).</summary>
    public int Difficulty { get; private set; }

    public string PlayerName { get; private set; }

    public string PictureName { get; private set; }

    public void Init(bool isOwnPlayer, bool isAI, int difficulty, string playerName, FriendInfo friendInfo, string pictureName)
    {
        IsOwnPlayer = isOwnPlayer;
        IsAI = isAI;
        PlayerName = playerName;
        FriendInfo = friendInfo;
        PictureName = pictureName;

        NameText.text = playerName;
        SetDifficulty(difficulty);

        Avatar.texture = null;
        ProfilePicsRepo.Instance.GetProfilePic(pictureName).Done(tuple =>
        {
            // A later Init may have asked for another picture meanwhile.
            if (tuple.Item1 == PictureName)
                Avatar.texture = tuple.Item2;
        });
    }

    /// <summary>
    /// Difficulty button: the next AI difficulty, after the last one the first again.
    /// </summary>
    public void NextDifficulty()
    {
        SetDifficulty(Difficulty + 1);
    }

    private void SetDifficulty(int difficulty)
    {
        var difficulties = zfMonoBehaviourSingleton<ParameterHolder>.Instance.AIDifficulties;
        int count = difficulties == null ? 0 : difficulties.Length;
        Difficulty = count == 0 ? 0 : (difficulty % count + count) % count;

        if (DifficultyPanel != null)
            DifficultyPanel.SetActive(IsAI);
        if (DifficultyText != null)
            DifficultyText.text = IsAI && count > 0 ? difficulties[Difficulty] : string.Empty;
    }
}
