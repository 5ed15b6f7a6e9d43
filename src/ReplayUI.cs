/*
 * Holds the replay slider and play-button image that RecordGameplay drives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplayUI : MonoBehaviour
{
    public Slider slider;

    public Image image_play;
}
