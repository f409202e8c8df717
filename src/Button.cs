/*
 * Abstract Unity button base class that tracks a pressed flag; subclasses supply the rectangle.
 */
using UnityEngine;

public abstract class Button : MonoBehaviour
{
    public bool pressed;
    public bool show = true;
    
    abstract public Rect GetButtonRect();
    
    public virtual void PressButton()
    {
        pressed = true;
    }
    
    public virtual void ReleaseButton()
    {
        pressed = false;
    }
    
    public virtual bool IsPressed()
    {
        return pressed;
    }

    /// <summary>
    /// Base version reports the same flag as IsPressed; subclasses may override it.
    /// </summary>
    public virtual bool IsClicked()
    {
        return pressed;
    }
}
