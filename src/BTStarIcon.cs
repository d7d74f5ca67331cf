/*
 * Holds a star image and its transform for other scripts to reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class BTStarIcon : MonoBehaviour
{
    public Image star_icon;
    public Transform thisTransform;
}
