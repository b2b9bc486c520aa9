using UnityEngine;
using Xunit;

public class SmokeTests
{
	[Fact]
	public void Level1Walk()
	{
		Play.Start(1);
		Assert.Equal(new Vector2(3, 3), Play.TileOf(SceneObject.Type.HATE));
		Play.TapTile(16, 4);
		Game.Do("wait 8");
		Assert.Equal(new Vector2(11, 4), Play.TileOf(SceneObject.Type.HATE));
	}
}
