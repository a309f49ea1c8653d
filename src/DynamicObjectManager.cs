using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the props left on the course (wrecks and ragdolls) and destroys the oldest beyond the limit.
/// </summary>
public class DynamicObjectManager : MonoBehaviour
{
    public static DynamicObjectManager instance;

    private Queue<Transform> props = new Queue<Transform>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void AddProp(Transform prop)
    {
        props.Enqueue(prop);

        // The oldest go first once more than maxProps are kept.
        while (props.Count > GameConfig.instance.maxProps)
        {
            Destroy(props.Dequeue().gameObject);
        }
    }
}
