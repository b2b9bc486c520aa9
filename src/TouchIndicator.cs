/*
 * Removes its own GameObject one second after it starts, using a coroutine that waits and then
 * destroys it.
 */
using UnityEngine;
using System.Collections;

public class TouchIndicator : MonoBehaviour {

	// Use this for initialization
	void Start () {
        StartCoroutine(destroyAfter(1f));
	}

    IEnumerator destroyAfter(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        kill();
    }

    private void kill()
    {
        Destroy(this.gameObject);
    }
}
