/*
 * A button that reacts to its first press by playing a sound and an animation, zooming the camera
 * out and blocking input. It then beams away, one after another, the actor on it, itself and every
 * other object in GameManager's beam list. Afterwards it re-enables input and notifies
 * GameManager. The pressed flag ignores further presses until reset clears it and restores the
 * start position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RedButton : SceneObject {

    private GameManager GM;
    private AudioManager AM;
    private CameraManager CM;

    public exSpriteAnimClip pressBtnAni;

    /// <summary>
    /// Set on the first press so that the coroutine runs only once per reset.
    /// </summary>
    private bool pressed = false;
    private Vector3 startPos = Vector3.zero;
    public AudioClip btnPressedSound;

    public exSpriteAnimation ani { get; set; }

    public override void starting()
    {
        base.starting();
        GM = (GameManager)FindObjectOfType(typeof(GameManager));
        AM = (AudioManager)FindObjectOfType(typeof(AudioManager));
        CM = (CameraManager)FindObjectOfType(typeof(CameraManager));
        startPos = transform.position;
        ani = GetComponent<exSpriteAnimation>();
    }

    public void reset()
    {
        pressed = false;
        transform.position = startPos;
    }

    public void onRedButtonPressed(Actor actorOnBtn)
    {
        if (!pressed)
        {
            pressed = true;
            StartCoroutine(onRedButtonPressedCoroutine(actorOnBtn));
        }
    }

    IEnumerator onRedButtonPressedCoroutine(Actor actorOnBtn)
    {
        AM.playSound(btnPressedSound);
        if (pressBtnAni != null)
        {
            ani.Play(pressBtnAni.name);
            // Waits for the clip's playback time; for example, a length of 1.2 s at speed 2 waits
            // 0.6 s.
            yield return new WaitForSeconds(pressBtnAni.length / pressBtnAni.speed);
        }

        CM.ZoomOut();

        CM.isInputEnabled = false;

        List<SceneObject> finalBeamObjectList = new List<SceneObject>();

        if (actorOnBtn != null)
        {
            finalBeamObjectList.Add(actorOnBtn);
        }

        finalBeamObjectList.Add(this);

        // Skips the actor and this button, which are already at the front of the list, so that
        // neither is beamed twice.
        foreach (SceneObject sceneObject in GM.getBeamObjectList())
        {
            if ((actorOnBtn == null || sceneObject.gameObject != actorOnBtn.gameObject) && sceneObject.gameObject != this.gameObject)
            {
                finalBeamObjectList.Add(sceneObject);
            }
        }

        float beamTime = 0f;
        // For each object, a beam instance is spawned at its x and y at Placeholder.beamZPosition.
        // The effect starts halfway through the beam animation, and the object is removed after
        // the second half.
        for (int i = 0; i < finalBeamObjectList.Count; i++)
		{		 
			GameObject beamObj = GM.getSceneObjectInstance(SceneObject.Type.BEAM, finalBeamObjectList[i].gameObject.transform.position, finalBeamObjectList[i].gameObject.transform.rotation);
            beamObj.transform.parent = this.transform.parent;
            beamObj.transform.position = new Vector3(finalBeamObjectList[i].gameObject.transform.position.x, finalBeamObjectList[i].gameObject.transform.position.y, Placeholder.beamZPosition);
            Beam beamScript = beamObj.GetComponent<Beam>();
            beamTime = beamScript.getBeamAniLenght();
            yield return new WaitForSeconds(beamTime / 2);
            beamScript.startBeam();
            yield return new WaitForSeconds(beamTime / 2);
            Actor actorToDissappear = finalBeamObjectList[i].gameObject.GetComponent(typeof(Actor)) as Actor;

            // Hides the selector once the first object, which is the actor when one was given, has
            // been beamed.
            if (i == 0)
                GM.setSelectorVisible(false);

            if (actorToDissappear != null)
            {
                actorToDissappear.disappear(true, 0f, true);
            }
            else
            {
                // Objects without an Actor, this button included, are moved far off-screen rather
                // than destroyed, so reset can later bring the button back to startPos.
                finalBeamObjectList[i].gameObject.transform.position = new Vector3(-5000, -5000, finalBeamObjectList[i].gameObject.transform.position.z);
            }
        }

        // beamTime holds the last beam's animation length; a further half of it passes before
        // input returns, unless that length is zero.
        if (beamTime > 0)
            yield return new WaitForSeconds(beamTime / 2);

        CM.isInputEnabled = true;
        GM.onRedButtonPressedFinished();
    }
}
