using UnityEngine;

/// <summary>
/// Represents a GameChatElement.
/// </summary>
public class GameChatElement : MonoBehaviour
{
    /// <summary>
    /// The content text.
    /// </summary>
    public UnityEngine.UI.Text ContentText;

    /// <summary>
    /// Initializes the specified content.
    /// </summary>
    /// <param name="content">The content.</param>
    public void Init(string content, string playername)
    {
        // A prefab holds one line shaped like "name: text"; an empty name still leaves the ": "
        // prefix.
        this.ContentText.text = playername + ": " + content;
    }
}
