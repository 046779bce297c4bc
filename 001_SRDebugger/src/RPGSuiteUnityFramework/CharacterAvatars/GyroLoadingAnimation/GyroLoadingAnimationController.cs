/*
 * Spins four nested transforms as a loading indicator and, on request, eases them back to rest
 * before running a callback. Update turns each ring about its own axis at a multiple of speed
 * until End starts EndCoroutine. EndCoroutine sets _isEnding to stop the spinning, slerps every
 * ring from its current rotation to identity over 1.5 seconds and snaps them exactly there. It
 * then waits a quarter second and invokes the callback. OnEnable clears the flag, so the object
 * spins again after being re-enabled.
 */
using System;
using System.Collections;
using UnityEngine;

namespace RPGSuiteUnityFramework.CharacterAvatars.GyroLoadingAnimation
{


    public class GyroLoadingAnimationController : MonoBehaviour
    {
        public Transform outerRotator;
        public Transform outerRing;
        public Transform middleRing;
        public Transform innerRing;
        public float speed;

        private bool _isEnding = false;

        void OnEnable()
        {
            _isEnding = false;
        }

        void Update()
        {
            if (_isEnding) return;
            // Rotate takes degrees. With speed 90 and a 0.02 s frame, outerRotator turns 1.8°,
            // outerRing 0.9° and innerRing 2.7°.
            var dist = Time.deltaTime * speed;
            outerRotator.Rotate(Vector3.up, dist);
            outerRing.Rotate(Vector3.right, dist*0.5f);
            middleRing.Rotate(Vector3.forward, dist);
            innerRing.Rotate(Vector3.right, dist*1.5f);
        }

        public void End(Action DoOnFinish)
        {
            StartCoroutine(EndCoroutine(DoOnFinish));
        }

        IEnumerator EndCoroutine(Action DoOnFinish)
        {
            _isEnding = true;
            float timeElapsed = 0;
            float endDuration = 1.5f;
            var startOuter = outerRotator.localRotation;
            var startX = outerRing.localRotation;
            var startY = middleRing.localRotation;
            var startZ = innerRing.localRotation;
            while (timeElapsed < endDuration)
            {
                var lerpValue = timeElapsed / endDuration;
                outerRotator.localRotation = Quaternion.Slerp(startOuter, Quaternion.identity, lerpValue);
                outerRing.localRotation = Quaternion.Slerp(startX, Quaternion.identity, lerpValue);
                middleRing.localRotation = Quaternion.Slerp(startY, Quaternion.identity, lerpValue);
                innerRing.localRotation = Quaternion.Slerp(startZ, Quaternion.identity, lerpValue);
                // Time is added after the yield, so the first frame uses lerp 0 and the blend
                // starts exactly from the captured rotations.
                yield return null;
                timeElapsed += Time.deltaTime;
            }

            // The loop stops while lerpValue is still below 1, so the final identity rotations are
            // set directly.
            outerRotator.localRotation = Quaternion.identity;
            outerRing.localRotation = Quaternion.identity;
            middleRing.localRotation = Quaternion.identity;
            innerRing.localRotation = Quaternion.identity;

            yield return new WaitForSeconds(0.25f);

            DoOnFinish();
        }
    }
}
