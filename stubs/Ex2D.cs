// Stand-in for the ex2D sprite plug-in (not the plug-in's code): sprites, atlases and sprite animations.
// Nothing is drawn; the host prints the sprites.
using System;
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : UnityEngine.Object
{
	public string[] elementNames = new string[0];

	public int GetIndexByName(string name) { return Array.IndexOf(elementNames, name); }
}

public class exSprite : Renderer
{
	public Color color = Color.white;
	public float width = 80f;
	public float height = 80f;
	public Vector2 scale = new Vector2(1, 1);
	public exAtlas atlas;
	public int index = -1;
	public bool hFlipped;
	public bool vFlipped;
	public Camera renderCamera;

	public exSpriteAnimation spanim { get { return GetComponent<exSpriteAnimation>(); } }

	public override Bounds bounds
	{
		get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Math.Abs(width * scale.x * s.x), Math.Abs(height * scale.y * s.y), 0)); }
	}

	public void HFlip() { hFlipped = !hFlipped; }
	public void VFlip() { vFlipped = !vFlipped; }

	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset)
	{
		this.atlas = atlas;
		this.index = index;
	}

	internal string ElementName() { return atlas != null && index >= 0 && index < atlas.elementNames.Length ? atlas.elementNames[index] : name; }
}

public class exSpriteAnimClip : UnityEngine.Object
{
	[Serializable]
	public class EventInfo
	{
		public float time;
		public string methodName;
	}

	public float length = 1f;
	public float speed = 1f;
	public List<EventInfo> eventInfos = new List<EventInfo>();
}

// Plays one clip at a time, once, for length / speed seconds; events call SendMessage on the object.
public class exSpriteAnimation : Behaviour
{
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	[NonSerialized] exSpriteAnimClip current;
	[NonSerialized] float time;

	public void Play(string name)
	{
		current = animations.Find(c => c != null && c.name == name);
		time = 0;
	}

	public void Stop() { current = null; }

	public bool IsPlaying(string name) { return current != null && (name == "" || current.name == name); }

	internal string Playing() { return current == null ? "" : current.name; }

	internal override void EngineUpdate(float deltaTime)
	{
		if (current == null) return;
		exSpriteAnimClip clip = current;
		float before = time;
		time += deltaTime * clip.speed;
		foreach (exSpriteAnimClip.EventInfo e in clip.eventInfos.ToArray())
		{
			if (e.time >= before && e.time < time) gameObject.SendMessage(e.methodName);
		}
		if (current == clip && time >= clip.length) current = null;
	}
}
