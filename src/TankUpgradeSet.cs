/*
 * Switches a tank between upgrade sets of child renderers and plays a vertex-colour effect on its
 * meshes. Each set lists the renderers to show and the fire points to use. changeSet hides every
 * renderer in changeModelRenderer, shows the chosen set's models and publishes its fire points.
 * For non-boss tanks it then restarts a coroutine that animates the parts with translate and scale
 * curves. Update runs a colour state machine: status 2 sweeps a tint band across the meshes,
 * status 1 fades them to srcColor, and status 0 idles. The cached arrays, bounds and set list are
 * filled by context-menu methods in the editor and must exist before Awake applies set 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.ParticleSystem;

public class TankUpgradeSet : MonoBehaviour
{
    /// <summary>
    /// When true, changeSet always applies set 0 and skips the change animation.
    /// </summary>
    public bool isBoss;

    public Transform turretTransform;
    public Transform bodyTransform;

    /// <summary>
    /// Ordered list of sets that changeSet indexes. setupgradeset fills it, and the list position
    /// is the index callers pass in.
    /// </summary>
    public List<UpgradeSet> upgradeSet = new List<UpgradeSet>();
    /// <summary>
    /// Colour effect state read by Update: 2 runs the sweep, 1 fades back to srcColor, and any
    /// other value does nothing. The field is public, so setting it to 2 starts the sequence.
    /// </summary>
    public int effectStatus = 0;
    /// <summary>
    /// Fade progress in seconds during status 1. The fade ends once it reaches 1.
    /// </summary>
    public float effectTimer = 0.0f;
    /// <summary>
    /// Current position of the sweep band during status 2. It starts at allBound.min.z and is reset
    /// there when the sweep ends.
    /// </summary>
    public float effectFactor;


    /// <summary>
    /// Combined renderer bounds filled by getbound. Its min.z and max.z are the start and end of
    /// the sweep.
    /// </summary>
    public Bounds allBound;
    /// <summary>
    /// Vertex count per entry of allMeshFilter, taken from sharedMesh by setallrenderer. Update
    /// sizes each colour array from it, so it must match the live mesh or the colour assignment
    /// fails.
    /// </summary>
    public int[] allMeshVertexCounter;
    public int allMeshFilterCounter;
    public MeshFilter[] allMeshFilter;
    public Transform[] allMeshFilterTransform;
    public Renderer[] allRenderer;
    /// <summary>
    /// Every renderer that any set can switch on. changeSet disables all of them before it enables
    /// the chosen set, so a renderer missing here stays in whatever state it had.
    /// </summary>
    public Renderer[] changeModelRenderer;
    /// <summary>
    /// Set index applied by the "change" context menu.
    /// </summary>
    public int currentIdx;
    public Color srcColor;
    public Color dstColor;
    /// <summary>
    /// Starts at -1 so the first changeSet call, including changeSet(0) from Awake, is never
    /// skipped as a repeat.
    /// </summary>
    private int prevIdx = -1;

    /// <summary>
    /// Fire points of the active set. This is the set's own array, not a copy.
    /// </summary>
    [HideInInspector] public FirePointSet[] currentFirePoint;

    [HideInInspector] public TankUpgradeAnimData AnimData;
    /// <summary>
    /// Parts moved by ChangeSetAnim. Each entry holds a transform with its rest position and scale,
    /// plus per-axis masks for translation and scale hold.
    /// </summary>
    [HideInInspector] public AllUpgradeSetAnim[] UpgradeSetAnimTransData;


    private int changeModelCount;

    private void Awake()
    {
        // Cached here, but changeSet reads the array length again on each call.
        changeModelCount = changeModelRenderer.Length;
        // Parks the sweep at its start so the first status 2 pass begins at the lower bound.
        effectFactor = allBound.min.z;
        // Runs after the serialized fields are loaded, so changeModelRenderer and upgradeSet must
        // already be filled.
        changeSet(0);
    }

    private void OnSpawn()
    {
        // Because changeSet ignores a repeat of the current index, this call does nothing if set 0
        // is already active.
        changeSet(0);
    }

    public void SetSkin(int skinidx)
    {
        if (isBoss)
        {
         
        }
    }
    private void Update()
    {
        // Status 2 moves a band along world x and tints vertices near it toward dstColor. Vertices
        // far from the band are written as white.
        if (effectStatus == 2)
        {
            // The band moves at 10 units per second of frame time.
            effectFactor = effectFactor + (Time.deltaTime * 10);

            for (int i = 0, ni = allMeshFilterCounter; i < ni; ++i)
            {
                // Each filter's mesh is read and written here, and Unity gives each filter its own
                // instance of it.
                var mesh = allMeshFilter[i].mesh;
                var vertexCount = allMeshVertexCounter[i];
                var colors = new Color[vertexCount];
                for (int vi = 0; vi < vertexCount; ++vi)
                {
                    // Mesh vertices are in local space. This moves them to world space so every
                    // part is measured against the same band position.
                    var wp = allMeshFilterTransform[i].localToWorldMatrix.MultiplyPoint3x4(mesh.vertices[vi]);
                    // The weight falls by 4 per world unit of distance from -effectFactor, and
                    // Color.Lerp clamps it to 0..1. So only vertices within 0.25 units get tinted.
                    // Example: effectFactor 2 and x -1.9 give distance 0.1, weight 0.6, and a
                    // colour 60% of the way from white to dstColor.
                    var ec = 1 - (Mathf.Abs(wp.x + effectFactor) * 4);
                    colors[vi] = Color.Lerp(Color.white, dstColor, ec);
                }
                mesh.colors = colors;
            }
            // The sweep ends once the band position passes the upper z bound. The band is then
            // reset and the fade phase starts.
            if (effectFactor >= allBound.max.z)
            {
                effectStatus = 1;
                effectFactor = allBound.min.z;
            }
        }
        else if (effectStatus == 1)
        {
            // The fade takes effectTimer from 0 to 1 in about one second of frame time.
            effectTimer = effectTimer + Time.deltaTime;
            for (int i = 0, ni = allMeshFilterCounter; i < ni; ++i)
            {
                var mesh = allMeshFilter[i].mesh;
                var vertexCount = allMeshVertexCounter[i];
                var colors = new Color[vertexCount];
                for (int vi = 0; vi < vertexCount; ++vi)
                {
                    // Each frame blends from the previous frame's colours, not from a fixed start,
                    // so the move toward srcColor speeds up. It reads the colours written during
                    // status 2, so this phase relies on that pass running first.
                    colors[vi] = Color.Lerp(mesh.colors[vi], srcColor, effectTimer);
                }
                mesh.colors = colors;
            }
            // At 1 the last blend has fully reached srcColor, and the state returns to idle.
            if (effectTimer >= 1.0f)
            {
                effectTimer = 0.0f;
                effectStatus = 0;
            }
        }
        // Pressing B cycles through the sets in order. The post-increment passes the current
        // counter and then advances it.
        if (Input.GetKeyDown(KeyCode.B))
        {
            try
            {
                // An index past the end of upgradeSet throws inside changeSet. The catch then
                // wraps the counter to 0 and applies set 0. By then changeSet has already stored
                // the bad index as prevIdx, so the retry with 0 is not skipped.
                changeSet(bIndex++);
            }
            catch (System.Exception)
            {
                bIndex = 0;
                changeSet(bIndex++);
            }
        }
    }

    public void ItemGetEffect()
    {
    }

    public void NormalEffect()
    {
    }

    /// <summary>
    /// Static, so every instance shares one B-key counter.
    /// </summary>
    static int bIndex = 0;

    [ContextMenu("data set")]
    void datasort()
    {
        // Collects all child MeshRenderers, including those on inactive objects only if
        // GetComponentsInChildren's default includes them.
        List<MeshRenderer> allMeshRenderer = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
        // Keeps only renderers named with the "up_" prefix. Every child renderer name needs at
        // least three characters, or Substring throws and the menu action stops.
        allMeshRenderer.RemoveAll((mr) => mr.name.Substring(0, 3).Equals("up_") == false);
        changeModelRenderer = allMeshRenderer.ToArray();
        // Sorts by name so the array order is stable. For example, up_B_01 comes before up_T_01.
        System.Array.Sort(changeModelRenderer, (a, b) => a.name.CompareTo(b.name));
    }

    [ContextMenu("getbound")]
    void getbound()
    {
        List<MeshRenderer> allMeshRenderer = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>());
        // A default Bounds is a zero-size box at the origin, and Encapsulate only grows it. So the
        // result always contains the world origin. Renderers spanning x 2..4 give a min x of 0,
        // not 2.
        allBound = new Bounds();

        foreach (var item in allMeshRenderer)
        {
            // Renderer.bounds is in world space, so allBound is a world-space box.
            allBound.Encapsulate(item.bounds);
        }
        Debug.Log(allBound);
        Debug.Log(allBound.min);
        Debug.Log(allBound.max);
    }

    [ContextMenu("change")]
    void change()
    {
        // Applies the inspector's currentIdx. A value equal to the last applied index does
        // nothing.
        changeSet(currentIdx);
    }

    [ContextMenu("set all renderer")]
    void setallrenderer()
    {
        // Rebuild these caches after any change to the child meshes. Update indexes allMeshFilter,
        // allMeshFilterTransform and allMeshVertexCounter in parallel up to allMeshFilterCounter.
        allRenderer = GetComponentsInChildren<MeshRenderer>();
        allMeshFilter = GetComponentsInChildren<MeshFilter>();
        allMeshFilterTransform = new Transform[allMeshFilter.Length];
        allMeshVertexCounter = new int[allMeshFilter.Length];
        allMeshFilterCounter = allMeshFilter.Length;
        for (int i = 0; i < allMeshFilter.Length; i++)
        {
            allMeshFilterTransform[i] = allMeshFilter[i].transform;
            // Uses sharedMesh so filling the cache in the editor does not create mesh instances.
            allMeshVertexCounter[i] = allMeshFilter[i].sharedMesh.vertexCount;
        }
    }

    [ContextMenu("set upgradeset")]
    void setupgradeset()
    {
        HashSet<string> names = new HashSet<string>();

        // Rebuilds the list from scratch, so running the menu twice does not duplicate sets. Ten
        // sets are added, and their order is the index changeSet uses.
        upgradeSet.Clear();

        // Each set keeps models, modelsLocalPos and modelsLocalScale as parallel arrays in the
        // same order, captured from the hierarchy when the menu runs. Transform.Find returns null
        // for a missing path, and calling GetComponent or transform on that null throws, which
        // aborts the whole rebuild.
        upgradeSet.Add(new UpgradeSet
        {
            models = new Renderer[]{  transform.Find("M4A3_SD_ALL/Turret_01/up_T_01").GetComponent<Renderer>() }
                , modelsLocalPos = new Vector3[] { transform.Find("M4A3_SD_ALL/Turret_01/up_T_01").transform.localPosition }
                , modelsLocalScale = new Vector3[] { transform.Find("M4A3_SD_ALL/Turret_01/up_T_01").transform.localScale }
            ,
            points = new FirePointSet[] { new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_01_Point_00") } }
        });
        // Sets can share renderers, such as up_B_02 here and in later sets. changeSet re-enables
        // shared renderers after disabling everything, so they stay visible across a switch.
        upgradeSet.Add(new UpgradeSet
        {
            models = new Renderer[]{  transform.Find("M4A3_SD_ALL/Turret_01/up_T_02").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").GetComponent<Renderer>()}
                , modelsLocalPos = new Vector3[] { transform.Find("M4A3_SD_ALL/Turret_01/up_T_02").transform.localPosition
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").transform.localPosition }
                , modelsLocalScale = new Vector3[] { transform.Find("M4A3_SD_ALL/Turret_01/up_T_02").transform.localScale
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").transform.localScale }
            ,
            points = new FirePointSet[] { new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_02_Point_00") } }
        });
        // This is the first set with two fire points. callers reading currentFirePoint get its
        // length from the set.
        upgradeSet.Add(new UpgradeSet
        {
            models = new Renderer[]{  transform.Find("M4A3_SD_ALL/Turret_01/up_T_03").GetComponent<Renderer>()
                 ,transform.Find("M4A3_SD_ALL/Body001/up_B_01").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").GetComponent<Renderer>()}
                ,
            modelsLocalPos = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_03").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_01").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localPosition}
            ,
            modelsLocalScale = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_03").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_01").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localScale }
            ,
            points = new FirePointSet[] { new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_03_Point_01") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_03_Point_02") } }
        });
        upgradeSet.Add(new UpgradeSet
        {
            models = new Renderer[]{  transform.Find("M4A3_SD_ALL/Turret_01/up_T_04").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_01").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").GetComponent<Renderer>()}
            ,
            modelsLocalPos = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_04").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_01").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localPosition}
            ,
            modelsLocalScale = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_04").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_01").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localScale }
            ,
            points = new FirePointSet[] { new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_04_Point_01") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_04_Point_02") } }
        });
        // This set and the next use the same three fire points and differ only in extra models.
        upgradeSet.Add(new UpgradeSet
        {
            models = new Renderer[]{  transform.Find("M4A3_SD_ALL/Turret_01/up_T_05").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_01").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_03").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").GetComponent<Renderer>()}
            ,
            modelsLocalPos = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_05").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_01").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_03").transform.localPosition

            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localPosition}
            ,
            modelsLocalScale = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_05").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_01").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_03").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localScale }
             ,
            points = new FirePointSet[] { new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_Point_01") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_Point_02") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_Point_03") }}
        });
        upgradeSet.Add(new UpgradeSet
        {
            models = new Renderer[]{  transform.Find("M4A3_SD_ALL/Turret_01/up_T_05").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_01").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_03").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").GetComponent<Renderer>()}
            ,
            modelsLocalPos = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_05").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_01").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_03").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localPosition}
            ,
            modelsLocalScale = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_05").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_01").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_02").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_03").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localScale }
             ,
            points = new FirePointSet[] { new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_Point_01") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_Point_02") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_05_Point_03") }}
        });
        // Like the previous pair, this set and the next share their fire points.
        upgradeSet.Add(new UpgradeSet
        {
            models = new Renderer[]{  transform.Find("M4A3_SD_ALL/Turret_01/up_T_06").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_01").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").GetComponent<Renderer>()

                ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").GetComponent<Renderer>()}
            ,
             modelsLocalPos = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_06").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_01").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").transform.localPosition

            ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localPosition}
            ,
            modelsLocalScale = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_06").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_01").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").transform.localScale

            ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localScale }
            ,
            points = new FirePointSet[] { new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_Point_01") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_Point_02") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_Point_03") }}
        });
        upgradeSet.Add(new UpgradeSet
        {
            models = new Renderer[]{  transform.Find("M4A3_SD_ALL/Turret_01/up_T_06").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_01").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_13").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_07").GetComponent<Renderer>()}
            ,
            modelsLocalPos = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_06").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_01").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_13").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localPosition
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_07").transform.localPosition}
            ,
            modelsLocalScale = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_06").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_01").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_13").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_07").transform.localScale}
             ,
            points = new FirePointSet[] { new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_Point_01") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_Point_02") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_06_Point_03") }}
        });
        // The last two sets also share fire points. The final one swaps up_T_09 for up_T_15.
        upgradeSet.Add(new UpgradeSet
        {
            models = new Renderer[]{  transform.Find("M4A3_SD_ALL/Turret_01/up_T_07").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_01").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_13").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_14").GetComponent<Renderer>()

                ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_07").GetComponent<Renderer>()}
            ,
            modelsLocalPos = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_07").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_01").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_13").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_14").transform.localPosition

            ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_07").transform.localPosition}
            ,
            modelsLocalScale = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_07").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_01").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_09").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_13").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_14").transform.localScale

            ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_07").transform.localScale }
             ,
            points = new FirePointSet[] { new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_Point_01") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_Point_02") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_Point_03") }}
        });
        upgradeSet.Add(new UpgradeSet
        {
            models = new Renderer[]{  transform.Find("M4A3_SD_ALL/Turret_01/up_T_07").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_01").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_13").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_14").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_15").GetComponent<Renderer>()

                ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").GetComponent<Renderer>()
                ,transform.Find("M4A3_SD_ALL/Body001/up_B_07").GetComponent<Renderer>()}
            ,
            modelsLocalPos = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_07").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_01").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_13").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_14").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_15").transform.localPosition

            ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localPosition
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_07").transform.localPosition}
            ,
            modelsLocalScale = new Vector3[]{ transform.Find("M4A3_SD_ALL/Turret_01/up_T_07").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_01").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_08").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_12").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_13").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_14").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Turret_01/up_T_15").transform.localScale

            ,transform.Find("M4A3_SD_ALL/Body001/up_B_04").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_05").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_06").transform.localScale
            ,transform.Find("M4A3_SD_ALL/Body001/up_B_07").transform.localScale }
             ,
            points = new FirePointSet[] { new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_Point_01") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_Point_02") }
            , new FirePointSet { ftype = FireType.S_1, trans = transform.Find("M4A3_SD_ALL/Turret_01/up_T_07_Point_03") }}
        });


    }

    public void changeSet(int idx)
    {
        // Bosses are pinned to set 0 whatever index is asked for.
        if (isBoss)
        {
            idx = 0;
        }

        // Skips the work when the set is already active. This also stops the change animation from
        // restarting on a repeat call.
        if(idx == prevIdx)
        {
            return;
        }

        // prevIdx is stored before the set is looked up. So an out-of-range index leaves
        // everything hidden, throws, and is recorded as the last index.
        prevIdx = idx;
        changeModelCount = changeModelRenderer.Length;

        // Hides every switchable renderer first. Reversing this and the next loop would hide parts
        // the new set needs.
        for (int totaidx = 0; totaidx < changeModelCount; totaidx++)
        {
            changeModelRenderer[totaidx].enabled = false;
        }

        var nidx = upgradeSet[idx].models.Length;
        for (int weaponidx = 0; weaponidx < nidx; weaponidx++)
        {
            // Enables only this set's renderers. Its models need not be in changeModelRenderer,
            // but only those that are get hidden on the next switch.
            upgradeSet[idx].models[weaponidx].enabled = true;
        }

        currentFirePoint = upgradeSet[idx].points;

        if (!isBoss)
        {
            // Stops a running animation first so two coroutines never write the same transforms at
            // once.
            if (crtChangeSetAnim != null)
            {
                StopCoroutine(crtChangeSetAnim);
                crtChangeSetAnim = null;
            }
            crtChangeSetAnim = StartCoroutine(ChangeSetAnim());
        }
    }
    /// <summary>
    /// Handle to the running change animation. It is null when none is active, and ChangeSetAnim
    /// clears it when it finishes.
    /// </summary>
    Coroutine crtChangeSetAnim = null;
    IEnumerator ChangeSetAnim()
    {
        int repeatCount = UpgradeSetAnimTransData.Length;
        // When the Ingame object is inactive, parts snap straight to their rest pose and no
        // animation plays.
        if (TankClient3.instance.Ingame.activeInHierarchy == false)
        {
            for (int i = 0; i < repeatCount; i++)
            {
                 UpgradeSetAnimTransData[i].modelsTrans.localPosition = UpgradeSetAnimTransData[i].modelsLocalPos;
                 UpgradeSetAnimTransData[i].modelsTrans.localScale = UpgradeSetAnimTransData[i].modelsLocalScale;
            }
            crtChangeSetAnim = null;
            yield break;
        }
        // Only the first curve of each list is used. Translation and scale share one time value.
        var tAnimCuv = AnimData.TranslateAnim[0];
        var sAnimCuv = AnimData.ScaleAnim[0];
        // Curve time advances at one fifth of real time and runs up to five times the last key's
        // time. So the animation lasts 25 times that key time. Example: a last key at 0.4 gives a
        // period of 2, reached after 10 seconds. Past the last key, Evaluate follows the curve's
        // wrap mode.
        float period = tAnimCuv[tAnimCuv.length - 1].time * 5f;

        float f = 0.0f;
        do
        {
            float tValue = tAnimCuv.Evaluate(f);
            // Clamping to 0.0001 keeps the scale from collapsing to zero. It also keeps the hold
            // divisor below from reaching zero.
            float sValue = Mathf.Max(0.0001f, sAnimCuv.Evaluate(f));
            for (int i = 0; i < repeatCount; i++)
            {
                // The mask scales the curve value per axis. Example: mask (0,1,0) and curve 0.3
                // lift the part 0.3 above its rest position on local y.
                UpgradeSetAnimTransData[i].modelsTrans.localPosition = UpgradeSetAnimTransData[i].modelsLocalPos + (UpgradeSetAnimTransData[i].posMultiplyMask * tValue);
     
                var sc = UpgradeSetAnimTransData[i].modelsLocalScale * sValue;
                // The hold mask picks, per axis, how much of the animated scale is cancelled. With
                // mask 0 the divisor is 1 and the scale stays animated. With mask 1 the scale is
                // divided by the curve value and stays at the rest scale on that axis. For example,
                // rest 2 and curve 0.5 give 2.0 with mask 1, and 1.0 with mask 0.
                sc.x = sc.x / Mathf.Lerp(1.0f, sValue, UpgradeSetAnimTransData[i].scaleHoldMask.x);
                sc.y = sc.y / Mathf.Lerp(1.0f, sValue, UpgradeSetAnimTransData[i].scaleHoldMask.y);
                sc.z = sc.z / Mathf.Lerp(1.0f, sValue, UpgradeSetAnimTransData[i].scaleHoldMask.z);
                UpgradeSetAnimTransData[i].modelsTrans.localScale = sc;

                
            }
            // The first frame is drawn at curve time 0 before time advances. The do-while still
            // runs one frame even if the period is zero or negative.
            yield return null;
            f = f + Time.deltaTime / 5f;
        } while (f < period);
        // Snaps every part to its exact rest pose, since the last evaluated frame need not land on
        // it.
        for (int i = 0; i < repeatCount; i++)
        {
            UpgradeSetAnimTransData[i].modelsTrans.localPosition = UpgradeSetAnimTransData[i].modelsLocalPos;
            UpgradeSetAnimTransData[i].modelsTrans.localScale = UpgradeSetAnimTransData[i].modelsLocalScale;
        }
        // Clears the handle so changeSet does not try to stop a coroutine that has already
        // finished.
        crtChangeSetAnim = null;
        yield break;

    }
}
