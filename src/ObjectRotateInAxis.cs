/*
 * Spins its object continuously about one axis chosen in the inspector, at rotationSpeed degrees
 * per second. Transform.Rotate works in local space by default, and scaling by Time.deltaTime
 * keeps the rate frame-independent, so a speed of 90 gives a quarter turn each second.
 */
using UnityEngine;

public class ObjectRotateInAxis : MonoBehaviour
{
    public Steering objectRotationAxis;
    public float rotationSpeed;

	void Start ()
    {
		
	}
	
	void Update ()
    {
        if (objectRotationAxis== Steering.yAxis)//y-axis
        {
            transform.Rotate(Vector3.up * Time.deltaTime * rotationSpeed);
        }
        else if (objectRotationAxis == Steering.zAxis)//z axis
        {
            transform.Rotate(Vector3.forward * Time.deltaTime * rotationSpeed);
        }
        else if (objectRotationAxis == Steering.xAxis)//x-axis
        {
            transform.Rotate(Vector3.right * Time.deltaTime * rotationSpeed);
        }
    }
}
