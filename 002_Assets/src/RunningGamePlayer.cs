/*
 * Fills one player slot with a picture, name and score. Both SetData overloads take a name that
 * contains "(" and whose trimmed form is in AINames, and map it to the image key "AI_" plus its
 * index; the picture then loads asynchronously. The game overload shows cash and colours the name
 * red while that player's input is awaited, green otherwise. The invitation overload shows a white
 * name and no score.
 */
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using ChaosLogic.Util;
using garvoVo.BaseLogic.BaseModel;
using Color = UnityEngine.Color;

public class RunningGamePlayer : MonoBehaviour
{

    [SerializeField] private RawImage profileImage;
    [SerializeField] private Text playerName;
    [SerializeField] private Text score;

    public void SetData(Player player, Game game)
    {

        if (player.Name.Contains(("(")))
        {
            string trimmedname = ParameterHolder.TrimAIName(player.Name);
            if (ParameterHolder.Instance.AINames.Contains(trimmedname))
            {

                int index = System.Array.IndexOf(ParameterHolder.Instance.AINames, trimmedname);
                // For example, the name at AINames index 2 gets "AI_2", written onto the player
                // model itself.
                player.ImageUrl = "AI_" + index;
            }
        }

        ProfilePicsRepo.Instance.GetProfilePic(player.ImageUrl).Done(delegate (zfTuple<string,Texture2D> tuple) {
            profileImage.texture = tuple.Item2;
        });

        playerName.text = player.Name;
        score.text = player.Cash + string.Empty;

        playerName.color = game.AwaitingInputFromPlayers.Contains(player.Id) ? Color.red : Color.green;
    }

     public void SetData(string playername, string imageurl)
    {

        if (playername.Contains(("(")))
        {
            string trimmedname = ParameterHolder.TrimAIName(playername);
            if (ParameterHolder.Instance.AINames.Contains(trimmedname))
            {

                int index = System.Array.IndexOf(ParameterHolder.Instance.AINames, trimmedname);
                 // Only the local parameter changes here.
                 imageurl = "AI_" + index;
            }
        }

        ProfilePicsRepo.Instance.GetProfilePic(imageurl).Done(delegate (zfTuple<string,Texture2D> tuple) {
            profileImage.texture = tuple.Item2;
        });

        playerName.text = playername;

        playerName.color = Color.white;
        score.text = string.Empty;
    }
}
