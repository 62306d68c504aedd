using System.Collections.Generic;
using UnityEngine;

// Loads and caches the sprite data (AF_SPRITE_DATA) and their textures by Resources path.
public class AF_STM : Singleton<AF_STM> {

	public static AF_STM I { get { return Instance; } }

	Dictionary<string, AF_SPRITE_DATA> m_sprites = new Dictionary<string, AF_SPRITE_DATA>();
	Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

	public AF_SPRITE_DATA GetResource_Sprite(MonoBehaviour _mb, string _path)
	{
		// The sprite file is the plainest JSON form (JsonUtility: lists of modules and animations),
		// because no sprite file of the game exists; the lists are indexed here after loading.
		AF_SPRITE_DATA data;
		if (m_sprites.TryGetValue(_path, out data))
		{
			return data;
		}
		TextAsset text = Resources.Load<TextAsset>(_path);
		if (text == null)
		{
			return null;
		}
		data = JsonUtility.FromJson<AF_SPRITE_DATA>(text.text);
		foreach (AF_SPRITE_DATA.MODULE m in data.modules)
		{
			data.module_list[m.ID] = m;
			data.module_array.Add(m.ID);
		}
		foreach (AF_SPRITE_DATA.ANIMATION ani in data.animations)
		{
			data.animations_id[ani.ID] = ani;
			data.animations_name[ani.DESC] = ani;
		}
		m_sprites[_path] = data;
		return data;
	}

	public Texture GetResource_Texture(MonoBehaviour _mb, string _path)
	{
		Texture tex;
		if (!m_textures.TryGetValue(_path, out tex) || tex == null)
		{
			tex = m_textures[_path] = Resources.Load<Texture2D>(_path);
		}
		return tex;
	}

	public void Resource_Clear()
	{
		m_sprites.Clear();
		m_textures.Clear();
	}
}
