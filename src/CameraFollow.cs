/*
 * Moves a rig to the target tank each time CameraUpdate is called and smoothly slides its first
 * child camera along local z. The camera zooms further out while the tank dashes and as its level
 * rises.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    private Transform thisTransform;
    private Transform cameraTransform;

	public float ZoomMax = -30;
	public float ZoomMin = -40;
	float zoomVel;
	public bool isZoom;
    public float zoomTime;

	private void Awake()
    {
        thisTransform = base.transform;
        // The camera must be the first child of this transform.
        cameraTransform = thisTransform.GetChild(0);

        // These overwrite the inspector values, so dashing aims for -40 and normal play for -30
        // before level scaling.
        ZoomMax = -40;
        ZoomMin = -30;
    }

	public TankPlayer2 target2;
	public float cameraLerpSpeed = 5f;
	public void CameraUpdate()
	{
		if (thisTransform != null && target2 != null)
		{
			float zoom;
			if (target2.isDash)
			{
                // Level scales the zoom from 1x at level 1 to 1.5x at level 50; a dash at level 50
                // aims for -40 × 1.5 = -60.
                zoom = Mathf.SmoothDamp(cameraTransform.localPosition.z, ZoomMax* (((target2.curLEVEL - 1)/49f)*0.5f+1f), ref zoomVel, 1f);
			}else
            {
                zoom = Mathf.SmoothDamp(cameraTransform.localPosition.z, ZoomMin * (((target2.curLEVEL - 1) / 49f) * 0.5f + 1f), ref zoomVel, 1.5f);
            }
           
            thisTransform.position = target2.thisTransform.position;
			Vector3 v3 = cameraTransform.localPosition;
			v3.z = zoom;
			cameraTransform.localPosition = v3;
		}
	}
}
