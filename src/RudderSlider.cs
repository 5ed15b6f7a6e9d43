/*
 * Returns a UI slider to zero when the pointer is released. While no touch is held, each frame
 * moves the value toward 0 at 4 units per second and clamps it so it never passes 0. The pointer
 * handlers set and clear the flag that pauses this.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class RudderSlider : MonoBehaviour
{
    Slider slider;
    bool is_touch;
    float smoothing = 4f;
    void Awake()
    {
        slider = GetComponent<Slider>();
    }

    void Update()
    {
        if (!is_touch)
        {
            if (slider.value > 0)
            {
                slider.value -= smoothing * Time.deltaTime;

                if (slider.value < 0)
                {
                    slider.value = 0;
                }
            }
            else if (slider.value < 0)
            {
                slider.value += smoothing * Time.deltaTime;

                if (slider.value > 0)
                {
                    slider.value = 0;
                }
            }
        }
    }

    public void OnPointerDown()
    {
        is_touch = true;
    }

    public void OnPointUp()
    {
        is_touch = false;
    }
}
