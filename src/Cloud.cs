/*
 * Moves a cloud sprite sideways at speed units per second and wraps it to the far side once it has
 * fully left the board.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {
	
	SceneObject so;
	
	public enum Direction {
		LEFT = -1,
		RIGHT = 1,
	}
	
	public float speed = 20;
	public Direction direction = Direction.RIGHT;

	// Use this for initialization
	void Start () {

		so = transform.GetComponent<SceneObject>();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (direction == Direction.RIGHT) {
			// The right limit is the board width (TILES_X times TILE_SIZE) plus half the scaled
			// sprite width, so the cloud is wholly off the board before it wraps.
			if (transform.position.x < GameManager.TILES_X * GameManager.TILE_SIZE + (so.sprite.width * so.sprite.scale.x / 2)) {
				transform.Translate(new Vector3(speed * Time.deltaTime * (int) direction, 0, 0));
			}else{
				ReSpawn (direction);
			}
		}else{
			if (transform.position.x > -so.sprite.width * so.sprite.scale.x / 2) {
				transform.Translate(new Vector3(speed * Time.deltaTime * (int) direction, 0, 0));
			}else{
				ReSpawn (direction);
			}
		}
	}
	
	/// <summary>
	/// Places the cloud half a scaled sprite width outside the edge opposite its direction of
	/// travel, so it slides back in from that side.
	/// </summary>
	public void ReSpawn(Direction direction) {
		if (direction == Direction.RIGHT) {
			transform.position = new Vector3 (-so.sprite.width * so.sprite.scale.x / 2, transform.position.y, transform.position.z);
		} else {
			transform.position = new Vector3 (GameManager.TILES_X * GameManager.TILE_SIZE + (so.sprite.width * so.sprite.scale.x / 2), transform.position.y, transform.position.z);
		}
	}
}
