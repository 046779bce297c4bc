/*
 * A loading panel that cycles shuffled flavor messages once per second while enabled and shows a
 * percentage label and fill bar. OnEnable starts the cycle with a DOTween delayed call that
 * reschedules itself, and OnDisable kills the pending call to stop it. ShowPercentage takes a
 * value on a 0 to 100 scale and can also replace the current message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;
public class LoadingPanelVC : MonoBehaviour
{
    private readonly List<string> _possibleMessages = new List<string>()
    {
        "Astrogating the jump…",
        "Cycling up the fusion plant…",
        "Changing the headlight fluid…",
        "Asking for directions…",
        "Eating at the astroburger…",
        "Loading the Imperial database…",
        "Stabilizing Planck's Constant…",
        "Changing the enviroscrubber…",
        "Rephasing Bohr Magneton…",
        "Gravitically synchronizing via Dirac Operator…",
        "Schmoozing the customs officials…",
        "Obtaining an egress vector…",
        "Obtaining and ingress vector…",
        "Filing the flight plan…",
        "Communicating with extreme prejudice…",
        "Flying by night…",
        "Preemptively salvaging…",
        "Obtaining pilot's license rating 4…"
    };

    [SerializeField]
    private Text _greeting;

    [SerializeField]
    private Text _loadingLabel;

    [SerializeField]
    private Text _message;

    /// <summary>
    /// This is the next message to show; it wraps back to 0 after the last, so with 18 messages the
    /// order repeats every 18 seconds.
    /// </summary>
    private int _messageIndex;
    private Tween _delay;
    
    public Image fillbar;
    
    void OnEnable()
    {
        _messageIndex = 0;
        _possibleMessages.Shuffle();

        ShowPercentage(0f);        
        // Starts the message cycle that OnDisable stops.
        NextMessage();
    }
    
    void OnDisable()
    {
        if (_delay != null)
        {
            _delay.Kill();
        }
    }

    private void NextMessage()
    {
        _message.text = _possibleMessages[_messageIndex];
        _messageIndex++;

        if (_messageIndex == _possibleMessages.Count)
        {
            _messageIndex = 0;
        }

        // The pending call is killed before a new one is made, so there is never more than one
        // timer driving the cycle.
        if (_delay != null)
        {
            _delay.Kill();
        }

        _delay = DOVirtual.DelayedCall(1.0f, NextMessage);
    }

    private void ShowMessage(string message)
    {
        if (string.IsNullOrEmpty(message))
        {
            message = "Loading";
        }
        
        _message.text = message;
    }

    public void ShowPercentage(float percent, string label = null)
    {
        var invariantCulture = CultureInfo.InvariantCulture;
        // Values within 0.01 of zero show plain "Loading..."; otherwise one decimal with a point
        // is shown, so 12.5 gives "Loading:  12.5%" and a fill amount of 0.125.
        if (Math.Abs(percent) < 0.01)
        {
            _loadingLabel.text = "Loading...";
        }
        else
        {
            _loadingLabel.text = "Loading: " + string.Format(" {0}%", percent.ToString("0.0", invariantCulture));
        }

        fillbar.fillAmount = percent/100;            
        // A label shown here lasts only until the next tick of the message cycle replaces it.
        if (label != null)
        {
            ShowMessage(label);
        }        
    }

    public void ShowGreeting(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            _greeting.text = "";
        }
        else
        {
            _greeting.text = text;
        }
    }
}
