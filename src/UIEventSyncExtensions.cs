/*
 * Sets a slider, toggle or input field value without firing its onValueChanged listeners, by
 * swapping in an empty shared event during the assignment and putting the original back
 * afterwards.
 */
using UnityEngine.UI;

public static class UIEventSyncExtensions
{
    static Slider.SliderEvent emptySliderEvent = new Slider.SliderEvent();

    public static void SetValue(this Slider instance, float value)
    {
        var temp = instance.onValueChanged;
        instance.onValueChanged = emptySliderEvent;

        // The slider still clamps the value to its range; only the notification is skipped.
        instance.value = value;

        instance.onValueChanged = temp;
    }

    static Toggle.ToggleEvent emptyToggleEvent = new Toggle.ToggleEvent();

    public static void SetValue(this Toggle instance, bool value)
    {
        var temp = instance.onValueChanged;
        instance.onValueChanged = emptyToggleEvent;

        instance.isOn = value;

        instance.onValueChanged = temp;
    }

    static InputField.OnChangeEvent emptyInputFieldEvent = new InputField.OnChangeEvent();

    public static void SetValue(this InputField instance, string value)
    {
        var temp = instance.onValueChanged;
        instance.onValueChanged = emptyInputFieldEvent;

        instance.text = value;

        instance.onValueChanged = temp;
    }
}
