using System;
using System.Collections.Generic;
using BestHTTP;
using ChaosLogic.Util;
using Promises;
using UnityEngine;

/// <summary>
/// Hands out the players' profile pictures by the name a player carries (its ImageUrl): avatar
/// pictures are loaded from a Resources folder under that name (tried as given, then in lower
/// case), a web address is downloaded. Each picture is loaded once and kept; a name without a
/// picture gets the standard avatar. The promise carries the name asked for with the texture.
/// </summary>
public class ProfilePicsRepo : zfMonoBehaviourSingleton<ProfilePicsRepo>
{
    [Tooltip("Folder under Resources that holds the avatar pictures, each named as the players' image name.")]
    public string ResourceFolder = "ProfilePics/";

    private readonly Dictionary<string, Texture2D> pictures = new Dictionary<string, Texture2D>();
    private readonly Dictionary<string, Deferred<zfTuple<string, Texture2D>>> downloads = new Dictionary<string, Deferred<zfTuple<string, Texture2D>>>();

    public Promise<zfTuple<string, Texture2D>> GetProfilePic(string pictureName)
    {
        var key = string.IsNullOrEmpty(pictureName) ? StandardName() : pictureName;

        // A download already under way answers every caller that asks meanwhile.
        Deferred<zfTuple<string, Texture2D>> pending;
        if (downloads.TryGetValue(key, out pending))
            return pending.Promise();

        var def = new Deferred<zfTuple<string, Texture2D>>();
        Texture2D texture;
        if (pictures.TryGetValue(key, out texture))
        {
            def.Resolve(new zfTuple<string, Texture2D>(pictureName, texture));
        }
        else if (IsWebAddress(key))
        {
            downloads[key] = def;
            Download(key, pictureName, def);
        }
        else
        {
            texture = LoadAvatar(key);
            if (texture == null)
                texture = LoadAvatar(StandardName());
            if (texture != null)
                pictures[key] = texture;
            def.Resolve(new zfTuple<string, Texture2D>(pictureName, texture));
        }
        return def.Promise();
    }

    private void Download(string address, string pictureName, Deferred<zfTuple<string, Texture2D>> def)
    {
        new HTTPRequest(new Uri(address), (request, response) =>
        {
            downloads.Remove(address);
            Texture2D texture = null;
            if (response != null && response.IsSuccess)
            {
                texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                if (!texture.LoadImage(response.Data))
                    texture = null;
            }

            if (texture != null)
                pictures[address] = texture;
            else
            {
                // A picture that can't be had shows the standard avatar; the address is asked
                // again the next time.
                Debug.LogWarning("Profile picture not loaded: " + address);
                texture = LoadAvatar(StandardName());
            }
            def.Resolve(new zfTuple<string, Texture2D>(pictureName, texture));
        }).Send();
    }

    private Texture2D LoadAvatar(string avatarName)
    {
        if (string.IsNullOrEmpty(avatarName))
            return null;
        var texture = Resources.Load<Texture2D>(ResourceFolder + avatarName);
        if (texture == null)
            texture = Resources.Load<Texture2D>(ResourceFolder + avatarName.ToLowerInvariant());
        return texture;
    }

    private static bool IsWebAddress(string pictureName)
    {
        return pictureName.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
               || pictureName.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
    }

    private static string StandardName()
    {
        var parameters = zfMonoBehaviourSingleton<ParameterHolder>.Instance;
        return parameters != null ? parameters.GetStandardAvatarName() : string.Empty;
    }
}
