/*
 * Generic singleton that loads a prefab from Resources named by the full type name of T on first
 * access; Awake registers the instance and OnDestroy clears it so the next access reloads.
 */
using UnityEngine;

//싱글톤을 제너럴하게 처리합니다.
public class MonoSingletonBase<T> : MonoBehaviour where T : class
{
    static T singleTonObject;

    public static T instance
    {
        get
        {
            if(singleTonObject == null)
            {
                GameObject resourceObj = Resources.Load ( typeof(T).FullName ) as GameObject;
                singleTonObject = Instantiate ( resourceObj ).GetComponent<T>();
            }

            return singleTonObject;
        }
    }

    public virtual void Awake()
    {
        Debug.Log ("singleTonObject " + this);
        singleTonObject = this as T;
    } 

    void OnDestroy()
    {
        singleTonObject = null;
    }
}
