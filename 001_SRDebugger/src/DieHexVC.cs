/*
 * A die button, shown as a colored item, that displays a roll or the "D6" placeholder. Setup sets
 * the text, the active flag and the on, off or disabled look. While Selectable is true, pointer
 * down highlights the die, and pointer up schedules the on/off refresh and passes the die to
 * OnPressedCallback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using com.torbelio.DCS.UI;
public class DieHexVC : ColoredItemVC, IPointerDownHandler, IPointerUpHandler
{
    public int Index
    {
        get;
        set;
    }

    public int? LastRoll
    {
        get;
        private set;
    }

    public bool Selectable = true;

    public bool Active
    {
        get;
        private set;
    }

    public Action<DieHexVC> OnPressedCallback
    {
        get;
        set;
    }

    public void Setup(bool active = true, int? roll = null)
    {
        Active = active;

        // With a roll, IsOn follows active; without one, an active die is shown off and an
        // inactive one disabled.
        if(roll.HasValue)
        {
            Texts[0].text = roll.ToString();
            IsOn = active;
        }
        else
        {
            Texts[0].text = "D6";
            if (active)
            {
                IsOn = false;
            }
            else
            {
                SetDisabled(true);
            }
        }
        
        LastRoll = roll;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(Selectable)
        {
            UpdateColors(_backgroundHighlightedColor, _textHighlightedColor);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(Selectable)
        {
            _delayedStateUpdate = DOVirtual.DelayedCall(0.1f, UpdateOnOffState);
            OnPressedCallback(this);
        }
    }
}
