/*
 * Shows how many rounds are left by switching on up to three ammo icons under one root object.
 */
using UnityEngine;


public class AmmoClip : MonoBehaviour
{
    public GameObject[] ammo;

    public GameObject root;


    public void Show(bool isShow)
    {
        root.SetActive(isShow);
    }

    public void SetAmmo(int cnt)
    {
        ammo[2].SetActive(false);
        ammo[1].SetActive(false);
        ammo[0].SetActive(false);

        // Each check stands alone, so a count of 2 shows icons 1 and 0; counts above 3 still show
        // three, and 0 or less shows none.
        if (cnt >= 3)
        {
            ammo[2].SetActive(true);
        }
        if (cnt >= 2)
        {
            ammo[1].SetActive(true);
        }
        if (cnt >= 1)
        {
            ammo[0].SetActive(true);
        }
    }
}
