/*
 * Shows one of two background sprites to match a UI Toggle's state. ChangeBackground must be
 * called whenever the toggle changes, because nothing here watches it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomToggle : MonoBehaviour
{
    public Image m_toggleBackground;
    public Sprite m_optionA;
    public Sprite m_optionB;
    public Toggle m_toggle;

    public CustomToggle()
    {
    }

    public void ChangeBackground()
    {
        if(m_toggle.isOn)
        {
            // The sprite is set on the first Image found on the background's GameObject.
            m_toggleBackground.GetComponent<Image>().sprite = m_optionA;
        }
        else
        {
            m_toggleBackground.GetComponent<Image>().sprite = m_optionB;
        }
    }
}
