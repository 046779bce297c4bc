using System;
using System.Reflection;
using RPGSuiteUnityFramework.CharacterAvatars.GyroLoadingAnimation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RPGSuite.Tests
{
    public class FrameLoopTests : IDisposable
    {
        public FrameLoopTests() { HeadlessPlayer.Reset(); HeadlessPlayer.Quiet = true; }
        public void Dispose() => HeadlessPlayer.Reset();

        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        [Fact]
        public void GyroSpinnerTurnsEachFrameAndEasesBackBeforeItCallsBack()
        {
            var go = new GameObject("spinner");
            var gyro = go.AddComponent<GyroLoadingAnimationController>();
            gyro.speed = 90f;
            HeadlessPlayer.RunFrames(30);
            Assert.InRange(gyro.outerRotator.localEulerAngles.y, 40f, 50f);

            bool finished = false;
            gyro.End(() => finished = true);
            HeadlessPlayer.RunFrames(60);
            Assert.False(finished);
            HeadlessPlayer.RunUntil(() => finished, 120);
            Assert.True(finished);
            Assert.Equal(Quaternion.identity, gyro.innerRing.localRotation);
            var angle = gyro.outerRotator.localEulerAngles.y;
            HeadlessPlayer.RunFrames(5);
            Assert.Equal(angle, gyro.outerRotator.localEulerAngles.y);
        }

        [Fact]
        public void SortingSwitchReversesOnARepeatedPressAndReportsOnlyWhileOn()
        {
            var go = new GameObject("sort");
            go.SetActive(false);
            var sorter = go.AddComponent<TableSortingSwitchVC>();
            Set(sorter, "_isDefault", true);
            int reports = 0;
            sorter.TableSortingSwitchChanged.AddListener(s => reports++);
            go.SetActive(true);
            var toggle = go.GetComponent<Toggle>();
            Assert.True(toggle.isOn);
            Assert.False(sorter.IsReversed);
            Assert.Equal(1, reports);

            sorter.DetermineState();
            Assert.True(sorter.IsReversed);
            sorter.DetermineState();
            Assert.False(sorter.IsReversed);
            Assert.Equal(3, reports);

            toggle.isOn = false;
            sorter.DetermineState();
            Assert.Equal(3, reports);
            toggle.isOn = true;
            sorter.DetermineState();
            Assert.False(sorter.IsReversed);
        }
    }
}
