using UnityEngine;

/// <summary>
/// Both Unity callbacks are empty, so attaching this component has no effect.
/// </summary>
public class GameServerManager : MonoBehaviour 
{
    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }
}
