/*
 * Inspector-triggered test that kicks the attached Rigidbody with a random sideways impulse plus
 * impactForce along z, and a random spin.
 */
using UnityEngine;

public class ForceImpact : MonoBehaviour
{
    public float impactForce = -5;

    // Use this for initialization
    void Start()
    {

    }

    [ContextMenu("Force!")]
    private void Force()
    {
        Vector3 force = Random.insideUnitCircle;
        force.z  = impactForce;

        GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
        GetComponent<Rigidbody>().AddTorque(Random.insideUnitSphere, ForceMode.Impulse);
    }


}
