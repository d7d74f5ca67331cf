/*
 * Pages through help screens with one button that steps forward and wraps to the first page; each
 * reopening starts at page 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class BTHelp : MonoBehaviour
{
    public GameObject[] pages;

    public Button nextBtn;

    public int lastIndex = 0;

    void OnEnable()
    {
        pages[lastIndex].SetActive(false);
        pages[0].SetActive(true);
        lastIndex = 0;
    }

    void Awake()
    {
        nextBtn.onClick.AddListener(() => {
            int next = lastIndex + 1;
            // With three pages, from index 2 the next index is 3, which wraps to 0.
            if(next >= pages.Length)
            {
                next = 0;
            }

            pages[lastIndex].SetActive(false);
            pages[next].SetActive(true);
            lastIndex = next;

        });
    }
}
