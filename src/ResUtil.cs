/*
 * Static helpers for loading assets from Resources folders, instantiating prefabs, parenting
 * transforms and walking hierarchies. The loaders log an error and return null on an empty path or
 * a missing asset, and the create methods build on them, so callers only need to check for null.
 * LoadSprite returns null silently on an empty path.
 */
using UnityEngine;

public class ResUtil
{
    public static GameObject CreateGameObject(string _path, Transform parent)
    {
        // The parent is checked first, so nothing is instantiated when it is missing.
        if (null == parent)
        {
            Debug.LogError("ResUtil::CreateGameObject()[ transfrom == null ] path : " + _path);
            return null;
        }

        GameObject goIns = CreateGameObject(_path);
        if (null == goIns)
            return null;

        SetAttach(goIns.transform, parent);

        return goIns;
    }

    public static GameObject CreateGameObject(string _path)
    {
        GameObject goRes = LoadGameObject(_path);

        if (null == goRes)
        {
            Debug.LogError("ResUtil::CreateGameObject() LoadGameObject [ goRes == null ] path : " + _path);
            return null;
        }

        // Instantiate clones the loaded prefab with no parent, keeping the prefab's own position
        // and rotation.
        GameObject goIns = Object.Instantiate(goRes);
        if (null == goIns)
        {
            Debug.LogError("ResUtil::CreateGameObject() Instantiate [ null == goIns ] path : " + _path);
        }


        return goIns;
    }

    public static GameObject LoadGameObject(string _path)
    {
        if (_path == null || _path.Length == 0)
        {
            Debug.LogError("ResUtil::LoadGameObject() [ null == _path ]");
            return null;
        }

        // The untyped load returns the asset at this path, and the as-cast turns any
        // non-GameObject result into null, which is then logged as missing.
        GameObject pObject = Resources.Load(_path) as GameObject;

        if (null == pObject)
        {
            Debug.LogError("ResUtil::LoadGameObject() [ null == GameObject ] : " + _path);
            return null;
        }

        return pObject;
    }// public static GameObject LoadGameObject(string _path)

    public static Texture Loadtexture(string _path)
    {
        if (_path == null || _path.Length == 0)
        {
            Debug.LogError("ResUtil::Loadtexture() [ null == _path ]");
            return null;
        }

        Texture pObject = Resources.Load(_path) as Texture;

        if (null == pObject)
        {
            Debug.LogError("ResUtil::Loadtexture() [ null == Texture ] : " + _path);
            return null;
        }

        return pObject;
    }// public static Texture Loadtexture(string _path)

    public static AudioClip LoadAudioClip(string _path)
    {
        if (_path == null || _path.Length == 0)
        {
            Debug.LogError("ResUtil::LoadAudioClip() [ null == _path ]");
            return null;
        }

        AudioClip pObject = Resources.Load(_path) as AudioClip;

        if (null == pObject)
        {
            Debug.LogError("ResUtil::LoadAudioClip() [ null == AudioClip ] : " + _path);
            return null;
        }

        return pObject;
    }// public static AudioClip LoadAudioClip(string _path)

    public static TextAsset LoadTextAsset(string _path)
    {
        if (_path == null || _path.Length == 0)
        {
            Debug.LogError("ResUtil::LoadTextAsset() [ null == _path ]");
            return null;
        }

        // Unlike the other loaders, this passes the type, so only a TextAsset at the path is
        // found.
        TextAsset pObject = Resources.Load(_path, typeof(TextAsset)) as TextAsset;

        if (null == pObject)
        {
            Debug.LogError("ResUtil::LoadTextAsset() [ null == TextAsset ] : " + _path);
            return null;
        }

        return pObject;
    }// TextAsset LoadTextAsset(string _path)

    public static Sprite LoadSprite(string strPath)
    {
        // An empty path returns null without logging; only a missing sprite is logged.
        if (strPath == null || strPath.Length == 0)
        {
            return null;
        }

        Sprite pObject = Resources.Load<Sprite>(strPath);
        if (null == pObject)
        {
            Debug.LogError("ResUtil::LoadSprite() [ null == Sprite ] : " + strPath);

            return null;
        }

        return pObject;
    }

    public static void SetAttach(Transform tChild, Transform tParent)
    {
        if (null == tChild)
        {
            Debug.LogError("ResUtil::SetAttach() [ null == tChild ]");
            return;
        }

        // SetParent keeps the world pose, but the next lines overwrite the local pose, so the
        // child sits at the parent's origin with unit scale.
        tChild.SetParent(tParent);
        tChild.localPosition = Vector3.zero;
        tChild.localRotation = Quaternion.identity;
        tChild.localScale = Vector3.one;

        // A zero sizeDelta makes a UI child exactly cover its anchor area, which is the whole
        // parent only when its anchors stretch.
        if (tChild.GetComponent<RectTransform>())
        {
            tChild.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        }
    }

    public static void SetAttach(Transform tChild, Transform tParent, Vector3 tLocalPosition, Vector3 tLocalScale)
    {
        if (null == tChild)
        {
            Debug.LogError("ResUtil::SetAttach() [ null == tChild ]");
            return;
        }

        // This overload leaves sizeDelta untouched.
        tChild.SetParent(tParent);
        tChild.localPosition = tLocalPosition;
        tChild.localRotation = Quaternion.identity;
        tChild.localScale = tLocalScale;
    }

    /// <summary>
    /// Turns an asset folder path into a Resources load path: it takes the lowercased segments
    /// after the "resources" segment, adds a slash after each, then appends strName as given.
    /// </summary>
    public static string GetEditSelectResPath(string sourcePath, string strName)
    {
        string strResult = string.Empty;
        // Lowercasing makes the folder match case-insensitive and also lowercases the returned
        // folders; a null sourcePath throws here.
        sourcePath = sourcePath.ToLower();
        string[] folders = sourcePath.Split('/');
        bool afterResources = false;

        // Example: "Assets/Resources/UI/Icons" with "Btn" gives "ui/icons/Btn"; a path with no
        // "resources" segment gives just strName.
        foreach (string str in folders)
        {
            if (afterResources)
                strResult += str + "/";

            if (str.CompareTo("resources") == 0)
                afterResources = true;
        }
        strResult += strName;

        return strResult;
    }

    /// <summary>
    /// Depth-first search that checks the node itself before its children and returns the first
    /// name match, or null if none is found.
    /// </summary>
    public static Transform FindName(Transform _trn, string _name)
    {
        if (_trn.name == _name)
            return _trn;

        for (int i = 0; i < _trn.childCount; i++)
        {
            Transform result = FindName(_trn.GetChild(i), _name);

            if (result != null)
                return result;
        }

        return null;
    }

    public static void DestoryChild(Transform _trn)
    {
        if(null == _trn)
            return;

        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // the same while this loop runs.
        for(int i =0;i < _trn.childCount;i++)
        {
            Transform transChild = _trn.GetChild(i);
            if(null == transChild)
                continue;

            Object.Destroy(transChild.gameObject);                
        }
    }//public static void DestoryChild(Transform _trn)

    /// <summary>
    /// Sets the layer of every descendant by name, recursively; the layer of _trn itself is left
    /// unchanged.
    /// </summary>
    public static void SetChildLayer(Transform _trn, string _str)
    {
        if (null == _trn)
            return;

        for (int i = 0; i < _trn.childCount; i++)
        {
            Transform transChild = _trn.GetChild(i);
            if (null == transChild)
                continue;

            transChild.gameObject.layer = LayerMask.NameToLayer(_str);

            SetChildLayer(transChild, _str);
        }
    }
}
