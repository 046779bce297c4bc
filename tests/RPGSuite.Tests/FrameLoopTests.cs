/*
 * Drives one gyro loading spinner frame by frame in the headless player, first checking how far it
 * turns, then that End eases it back before the callback fires and that it stops turning after
 * that.
 */
using System;
using RPGSuiteUnityFramework.CharacterAvatars.GyroLoadingAnimation;
using UnityEngine;
using Xunit;

namespace RPGSuite.Tests
{
    public class FrameLoopTests : IDisposable
    {
        public FrameLoopTests() { HeadlessPlayer.Reset(); HeadlessPlayer.Quiet = true; }
        public void Dispose() => HeadlessPlayer.Reset();

        [Fact]
        public void GyroSpinnerTurnsEachFrameAndEasesBackBeforeItCallsBack()
        {
            var go = new GameObject("spinner");
            var gyro = go.AddComponent<GyroLoadingAnimationController>();
            gyro.speed = 90f;
            HeadlessPlayer.RunFrames(30);
            // The 40–50° window allows for 90°/s × 30 frames × the frame step, about 45° with a
            // step near 1/60 s.
            Assert.InRange(gyro.outerRotator.localEulerAngles.y, 40f, 50f);

            bool finished = false;
            gyro.End(() => finished = true);
            HeadlessPlayer.RunFrames(60);
            // Sixty frames are too few for the ease-back to finish, so the callback must not have
            // run yet.
            Assert.False(finished);
            HeadlessPlayer.RunUntil(() => finished, 120);
            Assert.True(finished);
            Assert.Equal(Quaternion.identity, gyro.innerRing.localRotation);
            var angle = gyro.outerRotator.localEulerAngles.y;
            HeadlessPlayer.RunFrames(5);
            // After the callback, five more frames leave the outer rotator where it was.
            Assert.Equal(angle, gyro.outerRotator.localEulerAngles.y);
        }
    }
}
