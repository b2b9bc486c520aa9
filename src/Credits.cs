/*
 * Each time it is enabled, it moves the object to a fixed start and scrolls it upward at velocity
 * units per second until it has risen 3050 units, then notifies the registered listener.
 */
using UnityEngine;

public class Credits : MonoBehaviour {
	
	public float velocity = 60f;
	private float endPositionY;
	
	private Vector3 startPosition = Vector3.zero + new Vector3(0, -300,0);
	
	private bool isEnabled;
	
	private CreditsListener listener;
	
	void OnEnable () {
		transform.position = startPosition;
		endPositionY = startPosition.y + 3050f;
		isEnabled = true;
	}
	
	void Update () {
		
		if(isEnabled)
		{
			if(transform.position.y < endPositionY)
			{
				transform.position += new Vector3(0, velocity * Time.deltaTime,0);
			}
			else{
				// The flag is cleared before the callback, so the listener is called only once per
				// enable.
				isEnabled = false;
				if(listener != null)
				{
					listener.OnCreditsFinished();
				}
			}
		}
	}
	
	public void RegisterListener(CreditsListener listener)
	{
		this.listener = listener;
	}
}
