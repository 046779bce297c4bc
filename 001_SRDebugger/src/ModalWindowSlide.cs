/*
 * Slides the modal box between two local coordinates along Y or along X, with the axis chosen from
 * a serialized flag. Showing snaps the box to the hidden coordinate, tweens it to the visible one
 * and then re-enables input. Hiding tweens it back to the hidden coordinate and then calls Remove.
 */
using DG.Tweening;
using UnityEngine;

public class ModalWindowSlide : ModalWindowAnimated
{
    [SerializeField]
    private bool _verticalSlide = true;
    [SerializeField]
    private float _hiddenPosition = -400;
    [SerializeField]
    private float _visiblePosition;

    protected override void Awake()
    {
        // The axis is fixed when Awake builds the delegates, so changing the flag afterwards does
        // not switch the axis.
        if (_verticalSlide)
        {
            _showAnimation = () =>
            {
                X_GameObject.SetLocalPositionY(Box.transform, _hiddenPosition);
                Box.transform.DOLocalMoveY(_visiblePosition, ShowTweenTime).OnComplete(App.EnableInput);
            };
            _hideAnimation =
                () => { Box.transform.DOLocalMoveY(_hiddenPosition, HideTweenTime).OnComplete(Remove); };
        }
        else
        {
            _showAnimation = () =>
            {
                X_GameObject.SetLocalPositionX(Box.transform, _hiddenPosition);
                Box.transform.DOLocalMoveX(_visiblePosition, ShowTweenTime).OnComplete(App.EnableInput);
            };
            _hideAnimation =
                () => { Box.transform.DOLocalMoveX(_hiddenPosition, HideTweenTime).OnComplete(Remove); };
        }
    }
}
