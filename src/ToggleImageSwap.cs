/*
 * Shows one of two sprites on an Image depending on the Toggle's state, using the Image on this
 * object if none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleImageSwap : MonoBehaviour
{
    public Sprite onImage;
    public Sprite offImage;
    public Image targetImage;


    void Awake()
    {
        if (!targetImage)
        {
            targetImage = this.GetComponent<Image>();
        }

        var toggle = this.GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(OnValueChange);
        // Applies the starting state at once, since the listener only fires on later changes.
        OnValueChange(toggle.isOn);
    }

    public void OnValueChange(bool isOn)
    {
        if (isOn)
        {
            targetImage.sprite = onImage;
        }
        else
        {
            targetImage.sprite = offImage;
        }
    }
}
