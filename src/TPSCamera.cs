/*
 * Keeps a camera behind and above a target. Its yaw eases toward the target's heading plus
 * targetAngle, at a speed read from angleSpeed according to how far off the camera is.
 */
using UnityEngine;

public class TPSCamera : MonoBehaviour
{
	public Transform target;
    public float targetAngle; 
    public AnimationCurve angleSpeed;
    private float angle;
    public float height = 8;
	public float distance = 8;

	public float trackingSpeed = 10;

    void Awake()
    {
        angle = targetAngle;
    }

	// Update is called once per frame
	void LateUpdate()
	{
        Vector3 angles = target.rotation.eulerAngles;

        float d = angles.y + targetAngle - angle;
        
        // Wraps the gap into the range -180 to 180, so a 350° gap becomes -10 and the curve is
        // read at 10.
        if (d > 180f)
        {
            d -= 360f;
        }
        else if (d < -180f)
        {
            d += 360f;
        }

        var v = angleSpeed.Evaluate(Mathf.Abs(d));

        angle = Mathf.MoveTowardsAngle(angle, target.rotation.eulerAngles.y + targetAngle, v * Time.deltaTime);

        // offset
        Vector3 offset = Quaternion.Euler(new Vector3(0, angle, 0)) * Vector3.back;

        // When the camera is farther from the target than distance, it jumps straight to the
        // follow position.
        if (Vector3.Distance(target.position, transform.position) > distance)
        {
            transform.position = target.position + (offset) * distance + new Vector3(0, height, 0);
        }
        else
        {
            // trackingSpeed is a step per frame in world units and is not scaled by deltaTime.
            transform.position = Vector3.MoveTowards(transform.position, target.position + (offset) * distance + new Vector3(0, height, 0), trackingSpeed);
        }


		transform.LookAt(target);
	}
}
