/*
 * Calls GameManager.instance.Goal when any collider under a Player object enters this trigger.
 */
using UnityEngine;

public class GoalTrigger : MonoBehaviour
{
	void OnTriggerEnter(Collider collider)
	{
		if (collider.transform.GetComponentInParent<Player>() != null)
		{
			GameManager.instance.Goal();
		}
	}
}
