/*
 * Bursts this object's children outward each time it is enabled. Every child is first put back at
 * the local origin with zero velocity. Each child then gets a random push with an upward component
 * and its own random bright tint, shared by its mesh and its trail.
 */
using UnityEngine;

public class SphereExplosion : MonoBehaviour
{
    public float maxForce = 2000f;
    public float maxForceZ = 100f;

    void OnEnable()
    {
        // Resetting first keeps leftover velocity from a previous burst from adding to the new
        // forces.
        Reset();
        DOExplosion();
    }

    void DOExplosion()
    {
        foreach (Transform child in transform)
        {
            float forceX = Util.GetRandomNumber(-maxForce * 1.2f, maxForce * 1.2f);
            float forceY = Util.GetRandomNumber(maxForce, 2f * maxForce);
            float forceZ = Util.GetRandomNumber(maxForceZ, maxForceZ);
            Vector3 force = new Vector3(forceX,forceY,-forceZ);
            child.GetComponent<Rigidbody>().AddForce(force);

            var color = ColorHelper.RandomBrightColor();

            child.GetComponent<MeshRenderer>().material.SetColor("_TintColor", color);

            child.GetComponent<TrailRenderer>().material.SetColor("_TintColor", color);
        }
    }

    public void Reset()
    {
        foreach (Transform child in transform)
        {
            child.localPosition = Vector3.zero;
            child.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
    }

}
