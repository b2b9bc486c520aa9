/*
 * Base component for placed level objects. It holds layout data, flip state and a solidity mode
 * that maps onto GameManager's physics layers. Unity's Awake and Start forward to the virtual
 * awaking and starting methods, so subclasses extend those. setIsSolidType handles the moving mode
 * itself and passes the solid and unsolid modes to setIsSolid, which keeps solidType and
 * gameObject.layer in step.
 */
using UnityEngine;

public class SceneObject : MonoBehaviour {
	
	public string path { get; set; }

	public int layer = 0;
	public int width;
	public int height;
	public float ratio;
	public float rotation = 0;
	public Vector3 pos = new Vector3(0,0,0);
	public bool isHFlipped = false;
	public bool isVFlipped = false;
	public bool isAnimated = false;
	public bool isSolid = false;
    public bool hasCollider = false;
    /// <summary>
    /// Changed only through the setters and adoptParameters, so it matches the layer they assign.
    /// </summary>
    private SolidType solidType;

	public enum Type {
		LOVE = 0,
        HATE,
        LAZY,
        BLOWING,
        DEAD,
        SCARED,
        TELEPORT,
        BREAKABLE,
        UNBREAKABLE,
        FLARE_CASTLE,
        RED_BUTTON,
        MAGIC,
        AMBITIOUS,
        BEAM,
        CLOUD,
		NONE
	};

    public enum SolidType {
        SOLID,
        SOLID_MOVING,
        UNSOLID
    }

    public exSprite sprite;
    public exSpriteAnimation spriteAnimation;
    // Use this for initialization
    void Start()
    {
        starting();
    }

    void Awake()
    {
        awaking();
    }
	
	/// <summary>
	/// A flipped source toggles this object's flip rather than copying the flag; if both are
	/// already flipped, the result is unflipped.
	/// </summary>
	public void adoptParameters ( SceneObject objectToCopyFrom ){
		this.layer = objectToCopyFrom.layer;
		this.width = objectToCopyFrom.width;
		this.height = objectToCopyFrom.height;
		this.ratio = objectToCopyFrom.ratio;
		this.rotation = objectToCopyFrom.rotation;
		this.pos = objectToCopyFrom.pos;
        if (objectToCopyFrom.isHFlipped)
        {
            FlipHorzontal();
        }
        if (objectToCopyFrom.isVFlipped)
        {
            FlipVertical();
        }
		this.isAnimated = objectToCopyFrom.isAnimated;
        this.isSolid = objectToCopyFrom.isSolid;
        this.hasCollider = objectToCopyFrom.hasCollider;
        this.solidType = objectToCopyFrom.solidType;
        // Reapplying isSolid overwrites the copied solidType with SOLID or UNSOLID, so a
        // SOLID_MOVING source does not carry over its moving layer.
        setIsSolid(isSolid);
	}

    public void setIsSolid(bool isSolid)
    {
        this.isSolid = isSolid;
        if (isSolid)
        {
            solidType = SolidType.SOLID;

            gameObject.layer = GameManager.LAYER_SOLID;
        }
        else
        {
            solidType = SolidType.UNSOLID;

            gameObject.layer = GameManager.LAYER_UNSOLID;
        }
    }

    public void setIsSolidType(SolidType solidTypeNew)
    {
        this.solidType = solidTypeNew;

        if (solidTypeNew == SolidType.SOLID_MOVING)
        {
            gameObject.layer = GameManager.LAYER_SOLID_MOVING;
        }
        else
        {
            // SOLID maps to true and UNSOLID to false; setIsSolid then assigns the matching layer.
            bool solidNew = true;
            if (solidTypeNew == SolidType.UNSOLID)
                solidNew = false;

            setIsSolid(solidNew);
        }
    }

    public SolidType getSolidType()
    {
        return this.solidType;
    }

    public virtual void awaking()
    {
        // A BoxCollider is added only when none exists and hasCollider is set. Its depth is then
        // stretched to 20 units while x and y keep their defaults.
        if (!this.collider && this.hasCollider)
        {
            gameObject.AddComponent(typeof(BoxCollider));
            BoxCollider thisCollider = this.collider as BoxCollider;
            thisCollider.size = new Vector3(thisCollider.size.x, thisCollider.size.y, 20);
        }
        sprite = GetComponent<exSprite>();
        // Sets the layer from the serialized isSolid value when the object loads.
        setIsSolid(isSolid);
    }

    public virtual void starting()
    {
        CameraManager CM = (CameraManager)FindObjectOfType(typeof(CameraManager));
        // Objects without an exSprite skip binding the render camera.
        if (sprite != null)
        {
            sprite.renderCamera = CM.GetCamera(CameraManager.CAMERA_MAIN);
        }
    }

    /// <summary>
    /// Relies on sprite, which awaking fills; toggling the flag with the sprite keeps the two in
    /// the same state.
    /// </summary>
    public void FlipHorzontal()
    {
        this.isHFlipped = !this.isHFlipped;
        this.sprite.HFlip();
    }

    public void FlipVertical()
    {
        this.isVFlipped = !this.isVFlipped;
        this.sprite.VFlip();
    }
}
