/*
 * Plays effect sound idx through SoundManager at volume 1.0.
 */
using UnityEngine;

public class BTSoundPlayer : MonoBehaviour {

    public void PlayEffectSound(int idx)
    {
        SoundManager.Instance.PlaySFX(idx,1.0f);
    }

}
