/*
 * Shifts a layer by a fraction of the active camera's movement, giving a parallax effect. On Start
 * the layer registers with CameraManager and records its own position and the main camera's
 * position; Invalidate recomputes the position from those offsets, and OnDestroy unregisters the
 * layer.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour {

    private CameraManager CM;
    private Vector3 cameraPositionOffset;
    private Vector3 layerPositionOffset;

    // ratio == 1 --> wie Vordergrund, ratio == 0 --> kein Parallax
    public float ratio = 1;

    void Start(){
        CM =  FindObjectOfType(typeof(CameraManager)) as CameraManager;
        CM.RegisterParallaxLayer(this);
        cameraPositionOffset = new Vector3(CM.GetCamera(CameraManager.CAMERA_MAIN).transform.position.x, 
            CM.GetCamera(CameraManager.CAMERA_MAIN).transform.position.y, CM.GetCamera(CameraManager.CAMERA_MAIN).transform.position.z);
        layerPositionOffset = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
    }

    void OnDestroy(){
        CM.UnregisterParallaxLayer(this);
    }

    public void Invalidate(){
        // The layer moves by the camera's displacement times (1 - ratio): with ratio 0.25 and the
        // camera 8 units right of its start, the layer moves 6 units right. With ratio 1 the layer
        // stays put. Z keeps its starting value.
        this.transform.position = new Vector3(layerPositionOffset.x + (CM.GetActiveCamera().transform.position.x - cameraPositionOffset.x) * (1-ratio),
            layerPositionOffset.y + (CM.GetActiveCamera().transform.position.y - cameraPositionOffset.y) * (1-ratio),
            layerPositionOffset.z);
    }

    public void ResetPosition(){
        transform.position = new Vector3(layerPositionOffset.x, layerPositionOffset.y, layerPositionOffset.z);
    }

}
