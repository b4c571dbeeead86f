/*
 * Drives a ScrollRect from a Slider: slider value 0 shows the top and 1 shows the bottom, so 0.25
 * gives position 0.75.
 */
using UnityEngine;
using UnityEngine.UI;
public class SliderForScrollbar : MonoBehaviour {

    public Slider slider;
    public ScrollRect scrollRect;

    public void ChangeScrollPos() {
        scrollRect.verticalNormalizedPosition = 1f - slider.value;
    }

    void Reset() {
        if (slider != null)
            slider.value = 0f;
    }

}
