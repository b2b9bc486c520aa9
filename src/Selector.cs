/*
 * A rotating selector sprite that glides toward a target and can fade in. On Start it registers
 * with InputManager, which drives it through onUpdate. setTarget either snaps to the target or
 * starts a linear glide from the current position. getNextPos advances that glide each update
 * until movePoint passes 1, and then marks the move finished.
 */
using UnityEngine;
using System.Collections;

public class Selector : MonoBehaviour, IUpdateListener {

    private exSprite sprite;
    private float fadeValue;
    private InputManager IM;

    /// <summary>
    /// Rotation in degrees per second about the sprite's forward axis; the negative value turns it
    /// the other way.
    /// </summary>
    private float rotationSpeed = -20;
    private bool moveFinished = false;
    private Vector3 target;
    private float moveSpeed = 4;
    private float movePoint;
    private Vector3 currentStartPos = Vector3.zero;

    private void Start() {
        IM = (InputManager)FindObjectOfType(typeof(InputManager));
        IM.registrateUpdateListener(this);
        this.sprite = GetComponent<exSprite>();
    }

    public void setFadeOut()
    {
        this.fadeValue = 0;
        this.setAlpha(this.fadeValue);
    }

    public void beginFadeIn()
    {
        this.fadeValue = 0f;
        this.setAlpha(this.fadeValue);
        StartCoroutine(fade());
    }

    public void onUpdate()
    {
        if (!this.moveFinished)
        {
            this.transform.position = this.getNextPos();
        }
        this.transform.Rotate(this.transform.forward * this.rotationSpeed * Time.deltaTime);
    }

    public void setTarget(Vector3 targetNew, bool direct)
    {
        this.target = targetNew;
        // The glide interpolates from this snapshot, so a new target mid-glide starts from
        // wherever the sprite is now.
        this.currentStartPos = this.transform.position;
        if (direct)
        {
            this.transform.position = targetNew;
            this.movePoint = 1;
        }
        else
        {
            this.moveFinished = false;
            this.movePoint = 0;
        }
    }

    private Vector3 getNextPos()
    {
        if (movePoint > 1)
        {
            moveFinished = true;
            this.movePoint = 0;
            return this.transform.position;
        }

        // At moveSpeed 4, a glide takes about a quarter second; Vector3.Lerp clamps t, so a value
        // just past 1 still yields the target.
        this.movePoint += this.moveSpeed * Time.deltaTime;

        return Vector3.Lerp(this.currentStartPos, this.target, this.movePoint);
    }

    private void setAlpha(float newAlpha)
    {
            this.sprite.color = new Color(this.sprite.color.r, this.sprite.color.g, this.sprite.color.b, newAlpha);
    }

    /// <summary>
    /// Raises alpha by 0.1 every 0.1 s by starting itself again, and stops once alpha reaches at
    /// least 1, after roughly one second.
    /// </summary>
    private IEnumerator fade()
    {
        yield return new WaitForSeconds(0.1f);
        this.fadeValue += 0.1f;
        this.setAlpha(this.fadeValue);
        if(this.fadeValue < 1)
            StartCoroutine(fade());
    }
}
