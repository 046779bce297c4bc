/*
 * Scales the modal box up from zero to show it, and back down to zero to hide it.
 */
using DG.Tweening;

public class ModalWindowPop : ModalWindowAnimated
{
    protected override void Awake()
    {
        _showAnimation = () => {

            Box.transform.localScale = UnityEngine.Vector3.zero;
            // Input is turned back on only once the grow tween has finished.
            Box.transform.DOScale(UnityEngine.Vector3.one, ShowTweenTime).OnComplete(App.EnableInput); };

        _hideAnimation = () => { Box.transform.DOScale(UnityEngine.Vector3.zero, HideTweenTime).OnComplete(Remove); };
    }
}
