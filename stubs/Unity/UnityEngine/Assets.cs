// Stand-in for the Unity engine's asset types (Sprite, Texture, Texture2D, TextAsset, AudioClip): plain holders.
namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }

        byte[] encoded;

        /// <summary>Takes an encoded image (PNG/JPG); the bytes are kept, not decoded. False for no data.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            encoded = data;
            return true;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; set; } = "";
    }

    public class AudioClip : Object
    {
        /// <summary>Length in seconds (no audio data exists: 0 unless set).</summary>
        public float length { get; set; }
    }
}
