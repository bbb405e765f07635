/*
 * Serves sprites by string key from two stores. One is a dictionary rebuilt from the
 * Inspector-editable Sprites array whenever Unity deserializes; the other is a set of per-atlas
 * tables loaded from Resources in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteManager : SSingleton<SpriteManager>, ISerializationCallbackReceiver
{
	public Sprite[] ListLine;
	public Sprite[] ShopRolls;
	public Sprite[] ShopGems;
	public Sprite[] ShopTop;
	public Sprite[] RankingBar;
	public Sprite GuestPicture;

	[System.Serializable]
	public class SpriteData
	{
		public string key;
		public Sprite sprite;

		public SpriteData(string key, Sprite sprite)
		{
			this.key = key;
			this.sprite = sprite;
		}
	}

	private Dictionary<string, Sprite> dict = new Dictionary<string, Sprite>();

	private Dictionary<string, Dictionary<string, Sprite>> atlas = new Dictionary<string, Dictionary<string, Sprite>>();

	public string[] Atlas;

	public SpriteData[] Sprites = new SpriteData[0];

	public Sprite this[string key]
	{
		get
		{
			if (!dict.ContainsKey(key))
			{
				return null;
			}

			return dict[key];
		}
	}

	void Awake()
	{
		for (int i = 0, nCount = Atlas.Length; i < nCount; ++i)
		{
			Sprite[] sprites = Resources.LoadAll<Sprite>(Atlas[i]);
			Dictionary<string, Sprite> atlasSprites = new Dictionary<string, Sprite> ();
			for (int j = 0, jCount = sprites.Length; j < jCount; ++j)
			{
				// Sprite names must be unique within an atlas, because Dictionary.Add throws on a
				// repeated name.
				atlasSprites.Add (sprites[j].name, sprites[j]);
			}
			atlas.Add (Atlas[i], atlasSprites);
		}
	}

	public Sprite GetSpriteFromAtlas(string atlas, string name)
	{
		// The atlas name must be one listed in Atlas, since an unknown atlas throws from the
		// dictionary indexer; an unknown sprite name in a known atlas returns null.
		if (!this.atlas [atlas].ContainsKey (name))
		{
			return null;
		}
		return this.atlas [atlas] [name];
	}

	public void OnBeforeSerialize()
	{
		Sprites = new SpriteData[dict.Count];
		int i = 0;
		foreach (KeyValuePair<string, Sprite> kv in dict)
			Sprites[i++] = new SpriteData(kv.Key, kv.Value);
	}

	public void OnAfterDeserialize()
	{
		dict.Clear();
		for (int i = 0; i < Sprites.Length; i++)
		{
			// Empty or repeated keys are renamed by slot so Add cannot fail: keys a, a and an
			// empty key become a, key1, key2.
			if (string.IsNullOrEmpty(Sprites[i].key) || dict.ContainsKey(Sprites[i].key))
				Sprites[i].key = string.Format("key{0}", i);
			dict.Add(Sprites[i].key, Sprites[i].sprite);
		}
	}
}
