/*
 * Base for popup dialogs. Static helpers instantiate a popup prefab and return its component. Open
 * plays the opening animation, and Close destroys the popup, then frees unused assets. Unity's
 * Awake, Start and Update only forward to virtual AwakeLogic, StartLogic and UpdateLogic, which
 * subclasses override. Static events report each open and close.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupDlg : MonoBehaviour
{
	public Animator m_animator;

	public enum eSTATE
	{
		none,
		open,
		close,
	};
	
	public static event System.Action<UIPopupDlg> OnPopupClosed;
	public static event System.Action<UIPopupDlg> OnPopupOpened;

	private static System.Action ze;

	public eSTATE m_state = eSTATE.none;

	public Button btnClose;

    /// <summary>
    /// 打开popup  并将其添加至Attach 下
    /// </summary>
    /// <typeparam name="type"></typeparam>
    /// <param name="_path"></param>
    /// <param name="_z"></param>
    /// <returns></returns>
    public static type OpenDlg<type>(string _path, float _z = -500.0f)
    {
        // Needs an object tagged AttachUI in the scene; the new popup becomes its child, with its
        // local pose reset.
        GameObject go_Attach = GameObject.FindWithTag("AttachUI");		

		GameObject go = ResUtil.CreateGameObject(_path, go_Attach.transform);
		type dlg = go.GetComponent<type>();

		return dlg;
	}

	/// <summary>
	/// 打开popup 并不附加在Attach 下
	/// </summary>
	/// <typeparam name="type"></typeparam>
	/// <param name="_path"></param>
	/// <param name="_z"></param>
	/// <returns></returns>
	public static type OpenDlg_no_attach<type>(string _path, float _z = -500.0f)
	{
		GameObject go = ResUtil.CreateGameObject(_path);
		// _z sets the local z position, and x and y are set to zero.
		go.transform.localPosition = new Vector3(0.0f, 0.0f, _z);
		type dlg = go.GetComponent<type>();

		return dlg;
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);

        m_state = eSTATE.open;
        // After this trigger, UpdateLogic waits for the animator to reach the state named
        // OpenEndState.
        m_animator.SetTrigger("OpenPopup");

        if (OnPopupOpened != null)
			OnPopupOpened(this);
	}
	public virtual void Open_End()
	{
	}

	public virtual bool Close()
	{
		m_state = eSTATE.close;

		Destroy(gameObject);

		// The asset unload and the forced garbage collection go through a zero-delay LeanTween
		// call instead of running inside Close.
		LeanTween.delayedCall(0.0f, () =>
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		});

		if (OnPopupClosed != null)
			OnPopupClosed(this);

		return true;
	}

	void CloseHandler()
	{
		this.Close();
	}

	public virtual void AwakeLogic()
	{
		if (null == m_animator)
		{
			// Uses the first Animator on this object or its children when none is assigned.
			m_animator = this.gameObject.GetComponentInChildren<Animator>();
		}

		if (null != btnClose)
		{
			btnClose.onClick.AddListener(CloseHandler);
		}
	}

    public virtual void StartLogic()
    {

    }

    public virtual void UpdateLogic()
	{
		switch (m_state)
		{
			// When layer 0 reaches OpenEndState, the state drops back to none, so Open_End fires
			// once per Open.
			case eSTATE.open:
				if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("OpenEndState"))
				{
					m_state = eSTATE.none;
					Open_End();
				}
				break;

			case eSTATE.close:
				if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("CloseEndState"))
				{
					Destroy(this.gameObject);
				}
				break;
		}
	}

	void Awake()
	{
		this.AwakeLogic();
	}

	// Use this for initialization
	void Start ()
	{
        this.StartLogic();
    
    }

	// Update is called once per frame
	void Update () 
	{
		this.UpdateLogic();
	}
}
