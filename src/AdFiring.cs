/*
 * Shows an interstitial ad through Admob.instance whenever an Admob object exists in the scene.
 */
using UnityEngine;

public class AdFiring : MonoBehaviour
{
    public void ShowInterstitial() {
        if (FindObjectOfType<Admob>() != null) {
            Admob.instance.ShowInterstitial();
        }
    }


}
