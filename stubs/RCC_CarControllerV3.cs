// A plain stand-in for the car controller asset, not the asset: no car is driven. It holds only
// the steering settings that GameManager.changeController sets.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public RCC_Settings RCCSettings = new();
}

public class RCC_Settings
{
    public bool useAccelerometerForSteering;
    public bool useSteeringWheelForSteering;
}
