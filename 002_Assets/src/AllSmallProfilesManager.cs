using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The row of small player profiles on the game screen, one per seat in seat order (each opens
/// the player's small profile through its SmallProfileClicked). UpdateData fills them with the
/// current game's players, picture and name (AI names without their difficulty), and hides the
/// entries of seats the game does not have.
/// </summary>
public class AllSmallProfilesManager : zfMonoBehaviourSingleton<AllSmallProfilesManager>
{
    [Header("One entry per seat, in seat order")]
    [SerializeField]
    private GameObject[] profiles;
    [SerializeField]
    private RawImage[] avatars;
    [SerializeField]
    private Text[] names;

    // The picture each entry asked for last, so a picture that arrives late for an earlier game
    // does not overwrite the current one.
    private string[] requestedPictures;

    public void UpdateData()
    {
        var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        int seats = gameData == null ? 0 : gameData.Data.PlayerGuidsSorted.Count;
        requestedPictures = new string[profiles.Length];

        for (int i = 0; i < profiles.Length; i++)
        {
            bool used = i < seats;
            profiles[i].SetActive(used);
            if (!used)
            {
                avatars[i].texture = null;
                names[i].text = string.Empty;
                continue;
            }

            Player player = gameData.Data.Players[gameData.Data.PlayerGuidsSorted[i]];
            names[i].text = gameData.AiPlayers.Contains(player.Id) ? ParameterHolder.TrimAIName(player.Name) : player.Name;

            int index = i;
            string picture = player.ImageUrl;
            requestedPictures[index] = picture;
            var requested = requestedPictures;
            ProfilePicsRepo.Instance.GetProfilePic(picture).Done(tuple =>
            {
                if (requested == requestedPictures && requested[index] == tuple.Item1)
                    avatars[index].texture = tuple.Item2;
            });
        }
    }
}
