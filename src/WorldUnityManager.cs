/*
 * Mirrors simulated tanks as Unity GameObjects with 2D physics bodies. AddNewTank builds each tank
 * and records it in a static list, and WorldPause switches every recorded tank on or off. The list
 * is static, so all instances share it, and nothing here ever removes entries.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using UnityEngine;
using FVector2 = Microsoft.Xna.Framework.FVector2;
using TGServer;

public class WorldUnityManager : MonoBehaviour {

    private static WorldUnityManager instance;

    static List<SimTank> bodyList = new List<SimTank>();

    public WorldUnityManager()
    {

    }

    /// <summary>
    /// The first access creates a host GameObject and attaches this component. Awake does not set
    /// instance, so only a component created here is cached.
    /// </summary>
    public static WorldUnityManager Instance { get {
            if (instance == null)
            {
                GameObject managerObject = new GameObject("WorldUnityManager");
                instance = managerObject.AddComponent<WorldUnityManager>();
                // attach script to managerObject

            }
            return instance;
            }
    }
   
    void Awake()
    {
    }

    /// <summary>
    /// Each tank's GameObject is deactivated while paused and active again on resume.
    /// </summary>
    public void WorldPause (bool isPause) {
        foreach (SimTank tank in bodyList)
        {
            tank.tank.SetActive(!isPause);
        }
	}

    public SimTank AddNewTank(FVector2 pos, float radius)
    {
        Vector2 currentPos = new Vector2();
        // Copies the X and Y fields into a Unity vector, so (3, 4) becomes position (3, 4, 0).
        currentPos.x = pos.X;
        currentPos.y = pos.Y;

        SimTank tank = new SimTank();
        GameObject g = new GameObject("tank");
        // The tank becomes a sibling of the manager object, or sits at the scene root if the
        // manager has no parent.
        g.transform.SetParent(gameObject.transform.parent);
        g.transform.position = currentPos;

        Rigidbody2D rb = g.AddComponent<Rigidbody2D>();
        CircleCollider2D circleCollider = g.AddComponent<CircleCollider2D>();

        // Zero gravity stops Physics2D gravity from pulling the body.
        rb.gravityScale = 0;

        circleCollider.radius = radius;

        tank.rigidbody = rb;

        tank.tank = g;
        // Registering the tank lets WorldPause reach it later.
        bodyList.Add(tank);
        return tank;
    }
}
