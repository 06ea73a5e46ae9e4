/*
 * Runs rub, slice, stir, wash, shake and blow abilities from LabHost scripts and checks actor
 * states, emitted events and transforms as simulated time passes. Builders (Rub, Slice, Stir,
 * Wash) create a tool and a target, attach abilities and attributes, start a drag and return the
 * Lab, so each test goes on from the moment the tool sits over its target. Wiggle makes the
 * back-and-forth movement that the speed-based abilities measure. States are checked both by name
 * through Has and by numeric id through HasState(int), and each test keeps its own name prefix and
 * x position.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using VLabGeneralAbility;
using Xunit;

namespace VLab.Tests
{
    /// <summary>
    /// Rub, slice, stir, wash, shake and blow, run as LabHost command lines (area x = 700).
    /// </summary>
    public class MotionsTests : SceneTest
    {
        private static string Data(string file, [CallerFilePath] string here = "")
        {
            // The compiler fills here with this file's path, so files are found under data/motions
            // next to the sources.
            return Path.Combine(Path.GetDirectoryName(here), "data", "motions", file);
        }

        private static bool Has(string name, string state) => Lab.Actor(name).HasState(state);

        // Moves NAME back and forth by 0.1 every 0.1 s, n times.
        private static string Wiggle(string name, float x, float y, int n)
        {
            // Even steps go to x + 0.1 and odd steps back to x, each followed by 0.1 s: n = 4
            // visits x+0.1, x, x+0.1, x over 0.4 s, moving 0.1 every 0.1 s.
            var s = new StringBuilder();
            for (int i = 0; i < n; i++)
            {
                s.Append($"move {name} to {x + (i % 2 == 0 ? 0.1f : 0f)} {y} 0\nwait 0.1\n");
            }
            return s.ToString();
        }

        /// <summary>
        /// The sample's Start and End children sit 0.2 either side in x and are handed to
        /// RubHelpCtrl; the caller's attrs go between the pestle's and the sample's setup, and the
        /// pestle is left hovering at 0.3 mid-drag.
        /// </summary>
        private static Lab Rub(string p, float x, string attrs)
        {
            var lab = new Lab();
            lab.Run($"object {p}Pestle at {x} 2 0 size 0.1 0.4 0.1\nobject {p}Sample at {x} 0 0 size 0.5 0.2 0.5\n" +
                    $"object {p}Start at -0.2 0.2 0 size 0.01 0.01 0.01 under {p}Sample\n" +
                    $"object {p}End at 0.2 0.2 0 size 0.01 0.01 0.01 under {p}Sample\n" +
                    $"ability {p}Pestle Rub\nattr {p}Pestle LUA_OBJECT_UUID {p}-pestle\nattr {p}Pestle RubRounds 2\n{attrs}\n" +
                    $"ability {p}Sample Rubbed\nattr {p}Sample LUA_OBJECT_UUID {p}-sample\n" +
                    $"component {p}Sample RubHelpCtrl containerType=1 startPoint={p}Start endPoint={p}End\n" +
                    $"listen {p}Pestle START_RUBACTION\nlisten {p}Pestle FINISH_RUBACTION\n" +
                    $"listen {p}Sample OBJ_START_RUBACTION\nlisten {p}Sample OBJ_FINISH_RUBACTION\n" +
                    $"move {p}Pestle begin\nmove {p}Pestle to {x} 0.3 0");
            return lab;
        }

        [Fact]
        public void Rub_ReleaseOverTheSample_PlaysTheStrokes_StartThenFinish()
        {
            // RubBeginAngle 0,0,10 is checked as a z angle of 10 after 0.2 s.
            var lab = Rub("RubA", 700, "attr RubAPestle RUBTYPE 1\nattr RubAPestle RubSpeed 100\nattr RubAPestle RubBeginAngle 0,0,10");
            Assert.True(Has("RubAPestle", "HighLightCheckerState"));
            lab.Run("move RubAPestle end");
            Assert.True(Has("RubAPestle", "RubState"));
            Assert.True(Has("RubASample", "RubedState"));
            lab.Run("wait 0.2");
            Assert.Equal(10f, Lab.Object("RubAPestle").transform.eulerAngles.z, 1);
            lab.Run("wait 2.5");
            var o = lab.Output;
            var marks = new[] { "RubASample emits OBJ_START_RUBACTION RubA-pestle", "RubAPestle emits START_RUBACTION RubA-sample",
                                "RubASample emits OBJ_FINISH_RUBACTION RubA-pestle", "RubAPestle emits FINISH_RUBACTION RubA-sample" };
            // Each mark must exist and come before the next; a missing later mark gives IndexOf
            // -1, which fails the comparison.
            for (int i = 1; i < marks.Length; i++)
            {
                Assert.True(o.IndexOf(marks[i - 1]) >= 0 && o.IndexOf(marks[i - 1]) < o.IndexOf(marks[i]), marks[i]);
            }
            Assert.False(Has("RubAPestle", "RubState"));
            Assert.False(Has("RubASample", "RubedState"));
            // The pestle ends at 699.8, the Start child's x (700 - 0.2).
            Assert.Equal(699.8f, Lab.Object("RubAPestle").transform.position.x, 3);
        }

        [Fact]
        public void Rub_ClearedPartway_StopsTheStrokes_AndUnmarksTheSample()
        {
            var lab = Rub("RubC", 706, "attr RubCPestle RUBTYPE 1\nattr RubCPestle RubSpeed 100");
            // The position is read after the clear and must not change over 2.5 more seconds.
            lab.Run("move RubCPestle end\nwait 0.5\nevent RubCPestle CLEAR_ALL_STATUS\nwait 0.1");
            var pos = Lab.Object("RubCPestle").transform.position;
            lab.Run("wait 2.5");
            Assert.Equal(pos, Lab.Object("RubCPestle").transform.position);
            Assert.DoesNotContain("FINISH_RUBACTION", lab.Output);
            Assert.False(Has("RubCSample", "RubedState"));
        }

        [Fact]
        public void Rub_OtherType_DropsTheHighlight_AndDoesNotRub()
        {
            var lab = Rub("RubB", 703, "attr RubBPestle RUBTYPE 2\nattr RubBPestle RubSpeed 100");
            Assert.False(Has("RubBPestle", "HighLightCheckerState"));
            lab.Run("move RubBPestle end");
            Assert.False(Has("RubBPestle", "RubState"));
            Assert.DoesNotContain("START_RUBACTION", lab.Output);
        }

        [Fact]
        public void Rub_WithoutSpeed_EndsAtOnce_AndFreesTheSample()
        {
            // Without RubSpeed the rub ends at once with no FINISH events.
            var lab = Rub("RubC", 706, "attr RubCPestle RUBTYPE 1");
            lab.Run("move RubCPestle end\nwait 0.1");
            Assert.False(Has("RubCPestle", "RubState"));
            Assert.False(Has("RubCSample", "RubedState"));
            Assert.DoesNotContain("FINISH_RUBACTION", lab.Output);
        }

        private static Lab Slice(string p, float x, string attrs)
        {
            var lab = new Lab();
            // Front and Back children sit at z -0.2 and +0.2, 0.1 above the sample, and serve as
            // path points once the attrs name them.
            lab.Run($"object {p}Knife at {x} 1 0 size 0.05 0.3 0.05\nobject {p}Sample at {x} 0 0 size 0.4 0.2 0.4\n" +
                    $"object {p}Front at 0 0.1 -0.2 size 0.01 0.01 0.01 under {p}Sample\n" +
                    $"object {p}Back at 0 0.1 0.2 size 0.01 0.01 0.01 under {p}Sample\n" +
                    $"ability {p}Knife Slice\nability {p}Sample Sliced\n{attrs}\n" +
                    $"move {p}Knife begin\nmove {p}Knife to {x} 0.2 0");
            return lab;
        }

        [Fact]
        public void Slice_Release_StrokesBetweenThePaths_CountTimes_ThenStepsAside()
        {
            var lab = Slice("SliceA", 710, "attr SliceASample SLICED_ANIM_COUNT 1\n" +
                            "attr SliceASample SLICED_START_PATH SliceAFront\nattr SliceASample SLICED_END_PATH SliceABack");
            Assert.True(Lab.Actor("SliceAKnife").HasState(1004));
            lab.Run("move SliceAKnife end");
            Assert.True(Lab.Actor("SliceAKnife").HasState(2001));
            Assert.True(Lab.Actor("SliceASample").HasState(2002));
            // After 0.39 s the knife is at Front, turned 90 about y; 0.4 s later it reaches Back,
            // and 0.45 s after that both states are gone and the knife stands aside at 710.275.
            lab.Run("wait 0.39");
            var knife = Lab.Object("SliceAKnife").transform;
            Assert.Equal(-0.2f, knife.position.z, 2);
            Assert.Equal(0.1f, knife.position.y, 2);
            Assert.Equal(90f, knife.eulerAngles.y, 0);
            lab.Run("wait 0.4");
            Assert.Equal(0.2f, knife.position.z, 2);
            lab.Run("wait 0.45");
            Assert.False(Has("SliceAKnife", "SliceState"));
            Assert.False(Has("SliceASample", "SlicedState"));
            Assert.Equal(710.275f, knife.position.x, 2);
        }

        [Fact]
        public void Slice_DisabledSample_IsNotSliced()
        {
            var lab = Slice("SliceB", 713, "attr SliceBSample SLICED_ENABLE false");
            lab.Run("move SliceBKnife end");
            Assert.False(Has("SliceBKnife", "SliceState"));
        }

        [Fact]
        public void Slice_MissingEndChild_WarnsWithItsPath_AndKeepsTheDefaultPoints()
        {
            // Console output is captured to read the warning, and finally puts it back even if the
            // run throws.
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                var lab = Slice("SliceC", 716, "attr SliceCSample SLICED_START_PATH SliceCFront\nattr SliceCSample SLICED_END_PATH NoSuchChild");
                lab.Run("move SliceCKnife end\nwait 0.42");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("endPath = NoSuchChild", log.ToString());
            // With the end child missing the knife still runs, on the default points.
            Assert.Equal(0.105f, Lab.Object("SliceCKnife").transform.position.y, 3);
        }

        private static Lab Stir(string p, float x, string config, string mouth)
        {
            var lab = new Lab();
            // The beaker's interact config comes from a JSON file and the mouth child's name is
            // passed in; the rod is moved with eight Wiggle steps, 0.1 every 0.1 s, against
            // STIR_SPEED 0.5 and STIR_TIME 0.3.
            lab.Run($"object {p}Beaker at {x} 0 0 size 0.4 0.4 0.4\nobject {mouth} at 0 0.2 0 size 0.3 0.05 0.3 under {p}Beaker\n" +
                    $"attr {p}Beaker INTERACT_CONFIG_PATH {Data(config + ".json")}\nability {p}Beaker UnionInteract\n" +
                    $"object {p}Rod at {x} 0.3 0 size 0.02 0.3 0.02\nability {p}Rod Stir\nattr {p}Rod STIR_TIME 0.3\n" +
                    $"attr {p}Rod STIR_SPEED 0.5\nlisten {p}Rod STIR_SUCCESS_EVENT\nmove {p}Rod begin\n" + Wiggle(p + "Rod", x, 0.3f, 8));
            return lab;
        }

        [Fact]
        public void Stir_FastOnAStirPoint_EmitsSuccessAgainAndAgain_SlowingStops()
        {
            var lab = Stir("StirA", 720, "stir-beaker", "StirMouth");
            Assert.True(Lab.Actor("StirARod").HasState(6002));
            // Splitting on the message gives one more piece than occurrences.
            var emits = lab.Output.Split("StirARod emits STIR_SUCCESS_EVENT").Length - 1;
            Assert.True(emits >= 2, $"{emits} successes");
            // 0.6 s with no movement must end the 6002 state; ending the drag ends 6001.
            lab.Run("wait 0.6");
            Assert.False(Lab.Actor("StirARod").HasState(6002));
            lab.Run("move StirARod end");
            Assert.False(Lab.Actor("StirARod").HasState(6001));
        }

        [Fact]
        public void Stir_OnAContainerWithoutStir_NeverStirs()
        {
            var lab = Stir("StirB", 725, "plain-beaker", "StirPlainMouth");
            Assert.True(Lab.Actor("StirBRod").HasState(6001));
            Assert.DoesNotContain("STIR_SUCCESS_EVENT", lab.Output);
            Assert.False(Lab.Actor("StirBRod").HasState(6002));
            lab.Run("move StirBRod end");
        }

        [Fact]
        public void Stir_StatesAddedByName_StirAndWaitTheirDefaultTime()
        {
            var lab = new Lab();
            lab.Run($"object StirCBeaker at 735 0 0 size 0.4 0.4 0.4\nobject StirMouth at 0 0.2 0 size 0.3 0.05 0.3 under StirCBeaker\n" +
                    $"attr StirCBeaker INTERACT_CONFIG_PATH {Data("stir-beaker.json")}\nability StirCBeaker UnionInteract\n" +
                    "object StirCRod at 735 0.3 0 size 0.02 0.3 0.02\nattr StirCRod LUA_OBJECT_UUID StirCRod\nmove StirCRod begin\n" +
                    "object StirDRod at 738 0 0\nattr StirDRod LUA_OBJECT_UUID StirDRod\nlisten StirDRod STIR_SUCCESS_EVENT");
            // States are added by name with null arguments, without a Stir ability or drag on
            // StirDRod.
            Lab.Actor("StirCRod").AddState("StirState", null);
            Lab.Actor("StirDRod").AddState("StiringState", null);
            lab.Run(Wiggle("StirCRod", 735, 0.3f, 4));
            Assert.True(Lab.Actor("StirCRod").HasState(6002));
            Assert.DoesNotContain("STIR_SUCCESS_EVENT", lab.Output);
            // StirDRod never moves, yet it emits success after 3 s.
            lab.Run("wait 3");
            Assert.Contains("StirDRod emits STIR_SUCCESS_EVENT", lab.Output);
        }

        private static Lab Wash(string p, float x, string washed, bool container)
        {
            var lab = new Lab();
            // With container, the bottle gets a liquid child, a Container, a drug and a mouth
            // child set as MouthPath; without it, the bottle is bare. The dish takes the ability
            // given as washed, and the short wait lets setup settle before the drag.
            lab.Run($"object {p}Bottle at {x} 1 0 size 0.2 0.4 0.2\nability {p}Bottle Wash\nability {p}Bottle Drag\n" +
                    (container ? $"object {p}Liquid size 0.1 0.1 0.1 under {p}Bottle\ncomponent {p}Liquid MeshFilter\ncomponent {p}Liquid LiquidVolume\n" +
                                 $"component {p}Bottle Container\ndrug {p}Bottle 1 100 liquid\nobject {p}Mouth at -0.09 0.19 0 size 0.01 0.01 0.01 under {p}Bottle\n" +
                                 $"call {p}Bottle ChemistryContainerComponent.SetContainerProperty MouthPath {p}Mouth\n" : "") +
                    $"object {p}Dish at {x} 0.5 0 size 0.4 0.4 0.4\nability {p}Dish {washed}\nwait 0.02\n" +
                    $"drag {p}Bottle begin\ndrag {p}Bottle to {x} 0.8 0");
            return lab;
        }

        [Fact]
        public void Wash_DragOntoADish_Tilts_Pours_ReturnsLevel_AndFlipsIt()
        {
            var lab = Wash("WashA", 730, "Washed", true);
            Assert.True(Lab.Actor("WashABottle").HasState(1007));
            // Released, the bottle moves to 730.1, 0.5; after 1.5 s it is tilted 45 to 47 degrees
            // and pouring particles exist, and after 2.8 s more it is level at 729.65, 0.3.
            lab.Run("drag WashABottle end\nwait 0.21");
            Assert.True(Lab.Actor("WashABottle").HasState(2021));
            Assert.True(Lab.Actor("WashADish").HasState(2022));
            var bottle = Lab.Object("WashABottle").transform;
            Assert.Equal(730.1f, bottle.position.x, 2);
            Assert.Equal(0.5f, bottle.position.y, 2);
            lab.Run("wait 1.5");
            Assert.InRange(bottle.eulerAngles.z, 45f, 47f);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<WaterParticle>());
            lab.Run("wait 2.8");
            Assert.Equal(729.65f, bottle.position.x, 2);
            Assert.Equal(0.3f, bottle.position.y, 2);
            Assert.Equal(0f, bottle.eulerAngles.z, 1);
            Assert.False(Has("WashABottle", "WashState"));
            Assert.True(Has("WashADish", "WipedState"));
            // WipedState lasts only a while: it is gone 1.1 s later.
            lab.Run("wait 1.1");
            Assert.False(Has("WashADish", "WipedState"));
        }

        [Fact]
        public void Wash_BottleWithoutContainer_GivesUp_AndFreesTheTarget()
        {
            var lab = Wash("WashB", 735, "WashedContainer", false);
            // The dish here takes WashedContainer; without a container the wash ends within 0.1 s
            // and neither side keeps its state.
            lab.Run("drag WashBBottle end\nwait 0.1");
            Assert.False(Has("WashBBottle", "WashState"));
            Assert.False(Has("WashBDish", "WashedState"));
        }

        [Fact]
        public void Shake_FastForItsTime_EmitsSuccess_SlowingStops()
        {
            var lab = new Lab();
            // SHAKE_TIME 0.5 is not met by four 0.1 s steps (0.4 s), and three more (0.7 s in all)
            // must bring success.
            lab.Run("object ShakeFlask at 740 0 0 size 0.2 0.3 0.2\nability ShakeFlask Shake\nattr ShakeFlask SHAKE_SPEED 0.5\nattr ShakeFlask SHAKE_TIME 0.5\n" +
                    "listen ShakeFlask SHAKE_SUCCESS_EVENT\nmove ShakeFlask begin\n" + Wiggle("ShakeFlask", 740, 0, 4));
            Assert.True(Lab.Actor("ShakeFlask").HasState(2012));
            Assert.DoesNotContain("SHAKE_SUCCESS_EVENT", lab.Output);
            lab.Run(Wiggle("ShakeFlask", 740, 0, 3));
            Assert.Contains("ShakeFlask emits SHAKE_SUCCESS_EVENT", lab.Output);
            // 0.6 s still must end the 2012 state; ending the drag ends 2011.
            lab.Run("wait 0.6");
            Assert.False(Lab.Actor("ShakeFlask").HasState(2012));
            lab.Run("move ShakeFlask end");
            Assert.False(Lab.Actor("ShakeFlask").HasState(2011));
        }

        [Fact]
        public void Blow_LoudEnoughNearTheCamera_EmitsSuccess_OnlyInRange()
        {
            var lab = new Lab();
            // Only BlowNear sets MAX_BLOW_DIS. A mic level of 0.3 is below both MIN_BLOW_VOLUME
            // values of 0.5, so nothing fires; at 0.8 only BlowNear emits.
            lab.Run("object BlowNear at 750 0 0\nattr BlowNear MAX_BLOW_DIS 760\nattr BlowNear MIN_BLOW_VOLUME 0.5\nability BlowNear Blow\n" +
                    "object BlowFar at 752 0 0\nattr BlowFar MIN_BLOW_VOLUME 0.5\nability BlowFar Blow\n" +
                    "listen BlowNear BLOW_SUCCESS_EVENT\nlisten BlowFar BLOW_SUCCESS_EVENT\nwait 0.1\nmic 0.3\nwait 0.1");
            Assert.DoesNotContain("BLOW_SUCCESS_EVENT", lab.Output);
            lab.Run("mic 0.8\nwait 0.1\nmic 0");
            Assert.Contains("BlowNear emits BLOW_SUCCESS_EVENT", lab.Output);
            Assert.DoesNotContain("BlowFar emits", lab.Output);
        }
    }
}
