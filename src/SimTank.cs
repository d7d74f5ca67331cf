/*
 * Bundles a GameObject, its Rigidbody2D and the Tank data it represents.
 */
using UnityEngine;
using TGServer.Libary;
using TGServer;
public class SimTank {
    public GameObject tank = null;
    public Rigidbody2D rigidbody = null;
    public Tank UserData;

}
