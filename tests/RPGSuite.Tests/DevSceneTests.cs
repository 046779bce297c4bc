/*
 * Opens the developer scenes by name in the headless player and checks them through the console
 * commands inherited from StartSession. The vector test sets a source vector and a yMax limit,
 * then compares the shown scale and each arrow's direction with the expected vectors. The avatar
 * test waits for the logged load failures and the one human clone, then returns to the login
 * screen. The last test checks that the debug console exists from the start and survives a second
 * Init.
 */
using System.Collections.Generic;
using System.Linq;
using DASUnityFramework.VectorMathDebugger;
using RPGSuiteCharacterAvatars.Testing;
using UnityEngine;
using Xunit;

namespace RPGSuite.Tests
{
    /// <summary>
    /// The makers' tools: the two test scenes opened from the start by name, and the debug console.
    /// </summary>
    public class DevSceneTests : StartSession
    {
        /// <summary>
        /// Resets the player before each scene so that no earlier scene's objects or log remain,
        /// and runs two frames before the test inspects anything.
        /// </summary>
        static void Open(string scene)
        {
            HeadlessPlayer.Reset();
            HeadlessPlayer.Quiet = true;
            StartScenes.SetUp(scene);
            HeadlessPlayer.RunFrames(2);
        }

        [Fact]
        public void VectorDebuggerArrowsShowBothSourcesAndTheLimitOnlyAboveYMax()
        {
            Open(StartScenes.VectorMathDebugger);
            // Arrow 0 shows the simple source's vector, and arrow 1 shows the same vector after
            // the yMax limit.
            var arrows = Get<List<VectorModel>>(Object.FindObjectOfType<VectorDebuggerController>(), "vectorModels");
            void Shows(Vector3 simple, Vector3 limited)
            {
                var shown = Do("show");
                foreach (var (arrow, v) in new[] { (arrows[0], simple), (arrows[1], limited) })
                {
                    // The z scale must equal the vector's magnitude to two decimals, and the arrow
                    // must point along the normalised vector within 1e-4.
                    Assert.Contains("scale (1.00, 1.00, " + v.magnitude.ToString("F2") + "), currentValue " + v, shown);
                    Assert.True((arrow.transform.forward - v.normalized).magnitude < 1e-4f, arrow.transform.forward.ToString());
                }
            }
            Do("set SimpleVectorSourceBehaviour.vector 3,4,0");
            Do("set LimitY_MaintainMagnitude.yMax 3");
            // Worked example: (3,4,0) has magnitude 5 and y 4 above yMax 3, so the limited arrow
            // becomes (4,3,0). Its y is held at 3 and its magnitude stays 5.
            Shows(new Vector3(3, 4, 0), new Vector3(4, 3, 0));
            Do("set SimpleVectorSourceBehaviour.vector 3,2,0");
            // With y 2 not above 3, the limit changes nothing.
            Shows(new Vector3(3, 2, 0), new Vector3(3, 2, 0));
        }

        [Fact]
        public void AvatarTestSceneShowsTheHumanModelOnlyAndReturnsToTheMenu()
        {
            Open(StartScenes.AvatarManagerTest);
            var layout = Object.FindObjectOfType<ModelGridLayout>().transform;
            // Splitting into 7 pieces means the null-instantiate message was logged exactly six
            // times. Run keeps polling until that is so and the human clone is in place.
            Assert.True(Run(() => Logged().Split("The Object you want to instantiate is null").Length == 7
                && layout.Find("AvatarManager: Human-Male-Rogue/Human_Rogue_Male(Clone)") != null), Logged());
            Assert.Equal(7, layout.childCount);
            var shown = Do("show").Split('\n').Where(l => l.Contains("avatarManagerLayout/AvatarManager: ")).ToList();
            Assert.Equal(8, shown.Count);
            Assert.Single(shown, l => l.Contains("(Clone)"));
            // Only the "human" label was requested from the addressable manager.
            Assert.Equal(new[] { "human" }, RemoteAddressableManager.Instance.Labels);

            Do("call AvatarManagerTestController.ReturnToMenu");
            Assert.True(Run(() => On(ScreenID.Login)));
        }

        [Fact]
        public void DebugConsoleStartsWithTheAppAndASecondInitAddsNoConsole()
        {
            var console = SRDebug.Instance.Console;
            Assert.NotNull(console);
            SRDebug.Init();
            // A second Init must leave the same console service registered, not add another.
            Assert.Same(console, SRF.Service.SRServiceManager.GetService<SRDebugger.Services.IConsoleService>());
        }
    }
}
