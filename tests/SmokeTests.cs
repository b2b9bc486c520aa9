using UnityEngine;
using Xunit;

public class SmokeTests
{
	[Fact]
	public void Level1Walk()
	{
		Level.Start(1);
		Assert.Equal(new Vector2(3, 3), Level.TileOf(SceneObject.Type.HATE));
		Level.TapTile(16, 4);
		Game.Do("wait 8");
		Assert.Equal(new Vector2(11, 4), Level.TileOf(SceneObject.Type.HATE));
	}
}
