// Stand-in for the picture download, which can't be had here.
using System;
using System.Collections.Generic;
using UnityEngine;

// Pictures by URL, made once each. No picture reaches this device, so each URL gets a blank sprite.
public static class ResourceCache
{
    private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public static void DownloadSprite(string url, Action<Sprite> onLoaded)
    {
        Sprite sprite;
        if (!sprites.TryGetValue(url, out sprite))
        {
            Texture2D texture = new Texture2D(1, 1);
            sprite = Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprites.Add(url, sprite);
        }
        onLoaded(sprite);
    }
}
