/*
 * Turns the character maps in Maps into level prefabs, and builds the one prefab per scene-object
 * type that the game manager is given. LevelPrefabs reads each map row by row. Tile converts each
 * character's place to a world position, and the character then becomes a block, a parallax layer
 * or a typed placeholder under the level root. SceneObjectPrefabs builds the two players through
 * Player and the other actors through ActorPrefab, sets each one's clips and sounds, and pairs
 * each with its type through Entry. Both paths use Solid and the factories Prefab, Obj, Sprite,
 * Clip and Sound from Scene.cs.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// The levels as tile maps, top row first, one character a tile (tile x from 1 at the left, y from 1
	/// at the bottom): # ground, H and L the players, R the red button, z lazy, s scared, a ambitious,
	/// m magic, b breakable, w blowing, t teleport, c cloud, p a parallax layer.
	/// </summary>
	public static readonly Dictionary<string, string[]> Maps = new Dictionary<string, string[]>
	{
		// a step, a gap, a deep cliff down onto the red button, an endless edge at the left
		{ "cave_01", new string[] {
			"...................c",
			"....................",
			"........p...........",
			"....................",
			"....................",
			"....................",
			"....................",
			"L.H.###.###.........",
			"###########...z..t..",
			"...........R########" } },
		{ "castle_01", new string[] {
			".H.s.Lm.....",
			"R###########" } },
		// a wind column under a ceiling, for two players, and a lazy actor on a ledge beside it
		{ "machine_01", new string[] {
			"...#####....",
			".....z......",
			".....#......",
			"............",
			"............",
			"............",
			"L.H.w.......",
			"###########R" } },
		{ "cave_02", new string[] {
			"zm.H.b.L.....a.#",
			"########R#######" } },
		{ "castle_02", Short() }, { "machine_02", Short() }, { "cave_03", Short() }, { "castle_03", Short() },
		{ "machine_03", Short() }, { "cave_04", Short() }, { "castle_04", Short() },
	};

	/// <summary>
	/// A new array is returned on each call, so no two levels share rows. Row 0 becomes y 2, which
	/// puts L at tile (1,2) and H at (2,2). The second row gives blocks at x 1 to 4 and the red
	/// button at tile (5,1).
	/// </summary>
	static string[] Short() { return new string[] { "LH...", "####R" }; }

	/// <summary>
	/// Only these characters become placeholders. '#' and 'p' have their own branches in
	/// LevelPrefabs, and any other character, such as '.', creates nothing.
	/// </summary>
	static readonly Dictionary<char, SceneObject.Type> Placed = new Dictionary<char, SceneObject.Type>
	{
		{ 'H', SceneObject.Type.HATE }, { 'L', SceneObject.Type.LOVE }, { 'R', SceneObject.Type.RED_BUTTON },
		{ 'z', SceneObject.Type.LAZY }, { 's', SceneObject.Type.SCARED }, { 'a', SceneObject.Type.AMBITIOUS },
		{ 'm', SceneObject.Type.MAGIC }, { 'b', SceneObject.Type.BREAKABLE }, { 'w', SceneObject.Type.BLOWING },
		{ 't', SceneObject.Type.TELEPORT }, { 'c', SceneObject.Type.CLOUD },
	};

	/// <summary>The world position of a tile's centre (GameManager.getTileCenterWorldPos).</summary>
	public static Vector3 Tile(float x, float y)
	{
		// Tile 1 is centred at half a tile and tile 2 at one and a half tiles, so tile n spans
		// (n-1) to n tiles; z is always 0.
		return new Vector3(x * GameManager.TILE_SIZE - GameManager.TILE_SIZE / 2, y * GameManager.TILE_SIZE - GameManager.TILE_SIZE / 2, 0);
	}

	static SceneObject Solid(GameObject go, bool isSolid)
	{
		// An existing SceneObject is reused, so calling Solid after adding a script to the object
		// adds no second one; otherwise a plain SceneObject is added.
		SceneObject so = go.GetComponent<SceneObject>() ?? go.AddComponent<SceneObject>();
		// Only solidity varies by caller; hasCollider is always set to true here, and callers may
		// change it on the returned object afterwards.
		so.isSolid = isSolid;
		so.hasCollider = true;
		return so;
	}

	/// <summary>The level prefabs, registered at Resources "level/name", in the order of levels.xml.</summary>
	static GameObject[] LevelPrefabs()
	{
		// Levels are collected in the order in which Maps enumerates its entries.
		List<GameObject> levels = new List<GameObject>();
		foreach (KeyValuePair<string, string[]> map in Maps)
		{
			// The map key names the prefab and, when registered below, gives its resource path
			// "level/<key>".
			GameObject level = Prefab(map.Key);
			level.AddComponent<LevelImporter>();
			// The backdrop is centred at (960,720) with a 1920x1440 box, so it covers 0..1920 by
			// 0..1440 behind the tiles at z 0. It has a collider but is not solid.
			GameObject backdrop = Obj("Backdrop", level.transform, new Vector3(960, 720, 30));
			Solid(backdrop, false);
			backdrop.AddComponent<BoxCollider>().size = new Vector3(1920, 1440, 20);
			string[] rows = map.Value;
			for (int row = 0; row < rows.Length; row++)
			{
				for (int col = 0; col < rows[row].Length; col++)
				{
					char c = rows[row][col];
					// Row 0 is the top row, so y counts down from rows.Length. In the ten-row
					// cave_01, 'R' at index 11 of the last row becomes tile (12,1).
					Vector3 at = Tile(col + 1, rows.Length - row);
					if (c == '#')
					{
						GameObject block = Obj("Block", level.transform, at);
						Sprite(block);
						Solid(block, true);
					}
					else if (c == 'p')
					{
						// The z offset of 50 puts the layer behind the backdrop at z 30. The layer
						// gets no SceneObject or collider.
						GameObject layer = Obj("ParallaxLayer", level.transform, at + new Vector3(0, 0, 50), GameManager.LAYER_UNSOLID);
						Sprite(layer).width = 400;
						layer.AddComponent<ParallaxLayer>().ratio = 0.5f;
					}
					else if (Placed.ContainsKey(c))
					{
						// The name carries the enum name, for example "Placeholder_LAZY". A cloud
						// ('c') ends up neither solid nor with a collider; every other placeholder
						// is solid and has one.
						GameObject placeholder = Obj("Placeholder_" + Placed[c], level.transform, at);
						placeholder.AddComponent<Placeholder>().type = Placed[c];
						Solid(placeholder, c != 'c').hasCollider = c != 'c';
					}
				}
			}
			// The level is registered only after all its children exist.
			Engine.RegisterResource("level/" + map.Key, level);
			levels.Add(level);
		}
		return levels.ToArray();
	}

	static GameManager.GamePrefabWeakReference Entry(SceneObject.Type type, GameObject prefab)
	{
		// Entry stores the prefab under preloadPrefab for the given type.
		return new GameManager.GamePrefabWeakReference { type = type, preloadPrefab = prefab };
	}

	/// <summary>An actor prefab: an 80x80 sprite with the clips its script plays, and the script.</summary>
	static T ActorPrefab<T>(SceneObject.Type type, params exSpriteAnimClip[] clips) where T : Actor
	{
		// The prefab is named after the type, for example "LAZY".
		GameObject go = Prefab(type.ToString());
		exSpriteAnimClip idle = Clip("idle"), walk = Clip("walk");
		// The caller's clips come first and idle and walk are added last, so Player can read its
		// own clips by index from 0.
		List<exSpriteAnimClip> all = new List<exSpriteAnimClip>(clips);
		all.Add(idle);
		all.Add(walk);
		Sprite(go, all.ToArray());
		T actor = go.AddComponent<T>();
		// Solid runs after the script is added, so that it can pick up a SceneObject already on
		// the object instead of adding one.
		Solid(go, true);
		actor.type = type;
		actor.defaultImageAni = idle;
		actor.walkAni = walk;
		// Actors start unable to walk or jump but able to listen; callers enable what their type
		// needs.
		actor.canJump = false;
		actor.canWalk = false;
		actor.canListen = true;
		return actor;
	}

	static Actor Player(SceneObject.Type type, Talk.TalkType talkType)
	{
		// These six clips take animation indices 0 to 5, and idle and walk follow at 6 and 7; the
		// assignments below depend on this order.
		Actor player = ActorPrefab<Actor>(type, Clip("jump", 0.3f), Clip("land", 0.2f), Clip("talk"), Clip("fall"), Clip("wont_fall"), Clip("fly"));
		exSpriteAnimation clips = player.GetComponent<exSpriteAnimation>();
		player.jumpAni = clips.animations[0];
		player.landAni = clips.animations[1];
		player.talkAni = clips.animations[2];
		player.fallAni = clips.animations[3];
		player.wontFallDownAni = clips.animations[4];
		// The one fly clip serves both the idle and the up-and-down flight animations.
		player.flyIdleAni = player.flyUpDownAni = clips.animations[5];
		player.controlable = player.canWalk = player.canJump = player.canTalk = player.canFinishLevel = player.canFly = true;
		// Players are the only actors set not to listen, overriding the true set in ActorPrefab.
		player.canListen = false;
		// The step sound name comes from the type, for example LOVE gives "love_step".
		player.walkSoundList = new AudioClip[] { Sound(type.ToString().ToLower() + "_step") };
		// The talk prefab is named after its TalkType, sits on the unsolid layer, and has a
		// trigger collider without being solid.
		GameObject talk = Prefab(talkType.ToString(), GameManager.LAYER_UNSOLID);
		Sprite(talk, Clip("fly")).width = 30;
		Talk script = talk.AddComponent<Talk>();
		script.talkType = talkType;
		talk.AddComponent<BoxCollider>().isTrigger = true;
		Solid(talk, false);
		player.talkPrefab = talk;
		return player;
	}

	/// <summary>GameManager's sceneObjectPrefabs: one prefab per type the levels use.</summary>
	static GameManager.GamePrefabWeakReference[] SceneObjectPrefabs()
	{
		// Twelve entries follow: the two players, eight other actors and objects, BEAM, which no
		// map character places, and CLOUD.
		List<GameManager.GamePrefabWeakReference> list = new List<GameManager.GamePrefabWeakReference>();
		list.Add(Entry(SceneObject.Type.LOVE, Player(SceneObject.Type.LOVE, Talk.TalkType.LOVE_TALK).gameObject));
		list.Add(Entry(SceneObject.Type.HATE, Player(SceneObject.Type.HATE, Talk.TalkType.HATE_TALK).gameObject));

		Lazy lazy = ActorPrefab<Lazy>(SceneObject.Type.LAZY);
		lazy.canWalk = true;
		list.Add(Entry(SceneObject.Type.LAZY, lazy.gameObject));

		exSpriteAnimClip down = Clip("go_down"), up = Clip("go_up");
		// The same clip objects go into the animation and into the go-down and go-up fields.
		Scared scared = ActorPrefab<Scared>(SceneObject.Type.SCARED, down, up);
		scared.goDownAni = down;
		scared.goUpAni = up;
		scared.goDownSound = Sound("scared_down");
		scared.goUpSound = Sound("scared_up");
		list.Add(Entry(SceneObject.Type.SCARED, scared.gameObject));

		Ambitious ambitious = ActorPrefab<Ambitious>(SceneObject.Type.AMBITIOUS);
		ambitious.canWalk = true;
		list.Add(Entry(SceneObject.Type.AMBITIOUS, ambitious.gameObject));

		exSpriteAnimClip magicClip = Clip("magic", 0.6f);
		Magic magic = ActorPrefab<Magic>(SceneObject.Type.MAGIC, magicClip);
		magic.canWalk = true;
		magic.performMagicAni = magicClip;
		magic.performMagicSound = Sound("magic");
		list.Add(Entry(SceneObject.Type.MAGIC, magic.gameObject));

		exSpriteAnimClip breaking = Clip("break");
		Breakable breakable = ActorPrefab<Breakable>(SceneObject.Type.BREAKABLE, breaking);
		breakable.breakingAni = new exSpriteAnimClip[] { breaking };
		// HATE_TALK is the only entry in this breakable's reaction list.
		breakable.reactingToTalkList = new Talk.TalkType[] { Talk.TalkType.HATE_TALK };
		breakable.breakingSound = Sound("break");
		list.Add(Entry(SceneObject.Type.BREAKABLE, breakable.gameObject));

		exSpriteAnimClip blow = Clip("blow", 1f), noBlow = Clip("no_blow", 1f);
		Blowing blowing = ActorPrefab<Blowing>(SceneObject.Type.BLOWING, blow, noBlow);
		blowing.canWalk = true;
		blowing.idleCanBlowAni = blow;
		blowing.idleCanNotBlowAni = noBlow;
		blowing.blowingSounds = new AudioClip[] { Sound("blow") };
		// Each wind part is a sprite with a Wind script and an 80x20x20 trigger box.
		blowing.windPartPrefab = Prefab("Wind");
		Sprite(blowing.windPartPrefab);
		blowing.windPartPrefab.AddComponent<Wind>();
		BoxCollider wind = blowing.windPartPrefab.AddComponent<BoxCollider>();
		wind.isTrigger = true;
		wind.size = new Vector3(80, 20, 20);
		list.Add(Entry(SceneObject.Type.BLOWING, blowing.gameObject));

		Teleport teleport = ActorPrefab<Teleport>(SceneObject.Type.TELEPORT);
		// The beam starts 20 units above the teleport's origin, on a child of the prefab.
		teleport.beamStartPoint = Obj("BeamStart", teleport.transform, new Vector3(0, 20, 0)).transform;
		teleport.beamLinePartPrefab = Prefab("BeamLinePart", GameManager.LAYER_UNSOLID);
		Sprite(teleport.beamLinePartPrefab).width = 40;
		teleport.teleportSound = Sound("teleport");
		list.Add(Entry(SceneObject.Type.TELEPORT, teleport.gameObject));

		// The red button is built without ActorPrefab, so it gets no idle or walk clips and none
		// of the Actor settings.
		GameObject redButton = Prefab("RED_BUTTON");
		exSpriteAnimClip press = Clip("press", 0.3f);
		Sprite(redButton, press);
		RedButton button = redButton.AddComponent<RedButton>();
		Solid(redButton, true);
		button.pressBtnAni = press;
		button.btnPressedSound = Sound("red_button");
		list.Add(Entry(SceneObject.Type.RED_BUTTON, redButton));

		GameObject beam = Prefab("BEAM", GameManager.LAYER_UNSOLID);
		exSpriteAnimClip beamClip = Clip("beam", 0.6f);
		Sprite(beam, beamClip);
		Beam beamScript = beam.AddComponent<Beam>();
		beamScript.beamAni = beamClip;
		beamScript.beamSound = Sound("beam");
		list.Add(Entry(SceneObject.Type.BEAM, beam));

		GameObject cloud = Prefab("CLOUD");
		Sprite(cloud).width = 160;
		// The cloud's SceneObject is added directly rather than through Solid, so isSolid and
		// hasCollider keep their defaults.
		cloud.AddComponent<SceneObject>();
		cloud.AddComponent<Cloud>().speed = 100;
		list.Add(Entry(SceneObject.Type.CLOUD, cloud));
		return list.ToArray();
	}
}
