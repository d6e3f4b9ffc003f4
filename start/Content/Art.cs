using UnityEngine;

namespace Start.Data
{
    /// <summary>
    /// Blank placeholder art for the content: named assets with nothing in them (the game's pictures and sounds are
    /// not part of this repository).
    /// </summary>
    public static class Art
    {
        /// <summary>A named sprite with no picture.</summary>
        public static Sprite Sprite(string name)
        {
            Sprite sprite = UnityEngine.Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        /// <summary>A named texture with no picture.</summary>
        public static Texture2D Texture(string name)
        {
            return new Texture2D(1, 1) { name = name };
        }

        /// <summary>A named, silent clip of the given length.</summary>
        public static AudioClip Clip(string name, float seconds = 0.5f)
        {
            return AudioClip.Create(name, seconds);
        }
    }
}
