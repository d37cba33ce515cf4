using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script changes images for Standalone, because the images for iPad are too big and big images won't load on standalone (problem might be fixable in unity itself, but I know not how)
/// </summary>
public class ChangeImageForStandalone : MonoBehaviour
{
    public Sprite PcSprite;

    // Use this for initialization
    void Start()
    {
        #if !UNITY_WEBGL && !UNITY_EDITOR && !UNITY_IOS && !UNITY_ANDROID
        var image = GetComponent<Image>();
        if (image != null)
        {

            if (PcSprite == null)
            {
                PcSprite = Resources.Load<Sprite>("Background/BackgroundTexture/background_2000x2000_05");
            }

            image.sprite = PcSprite;
        }
        else
        {
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                if (PcSprite == null)
                {
                    PcSprite = Resources.Load<Sprite>("Background/BackgroundTexture/background_2000x2000_05");
                }

                spriteRenderer.sprite = PcSprite;
            }
        }
        #endif
    }
}
