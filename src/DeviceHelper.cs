/*
 * Fails a device only when system memory and graphics memory are both low.
 */
using UnityEngine;

public class DeviceHelper : MonoBehaviour {
	
	public static bool isDeviceFulfillMinRequirements(){
		
		if(SystemInfo.systemMemorySize < 343 && SystemInfo.graphicsMemorySize <= 128)
		{
			return false;
		}
		return true;
	}
}
