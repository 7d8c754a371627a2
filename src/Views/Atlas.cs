using System.Collections.Generic;
using UnityEngine;

namespace VELTEVEX.Utilities
{
    /// <summary>
    /// Sprite sheet looked up by sprite name; each sprite is loaded from Resources by its name once
    /// and then kept.
    /// </summary>
    public class Atlas : MonoBehaviour
    {
        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        public Sprite GetSprite(string name)
        {
            Sprite sprite;
            if (!_sprites.TryGetValue(name, out sprite))
            {
                sprite = Resources.Load<Sprite>(name);
                _sprites[name] = sprite;
            }
            return sprite;
        }
    }
}
