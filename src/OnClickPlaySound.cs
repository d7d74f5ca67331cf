/*
 * Asks SoundManager to play effect ClickAudID, with 1 as the second argument, each time this
 * object receives a pointer click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnClickPlaySound : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
        public int ClickAudID;

        public void OnPointerClick(PointerEventData eventData)
        {
                SoundManager.Instance.PlaySFX(ClickAudID, 1f);
        }
}
