/*
 * Builds small scenes from LabHost command lines in which parts carry a Joint ability configured
 * from JSON files under data/joint, then drags them with move commands or sends script events, and
 * checks joint parents, positions, guide visuals and the events each side emits. Helpers compose
 * the script text (Part, Joint), collect actor events into one shared list (Listen), and read
 * components back from the shared static scene (Be, Point, Joined, AssertAt). Each test uses its
 * own object names and its own x range so its parts cannot meet those of another test. Many checks
 * depend on command order, with a "wait" giving the engine frames for registration, destruction or
 * following.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using VLabInteractiveAbility;
using Xunit;

namespace VLab.Tests
{
    public class JointTests : SceneTest
    {
        /// <summary>
        /// Resolved once per class from the directory of this source file, so the config paths do
        /// not depend on the working directory.
        /// </summary>
        private static readonly string Data = DataDir();
        /// <summary>
        /// One child node named Socket, 0.6 above its part; Part replaces "@" with the part's name
        /// so the child lands under it.
        /// </summary>
        private const string SocketChild = "object Socket at 0 0.6 0 size 0.2 0.2 0.2 under @\n";
        /// <summary>
        /// Two child nodes: Track, a bar 2 long in x at height 0.5 (for a rail at 410 its ends sit
        /// at 409 and 411), and Top, a 1 by 1 plate offset 4 in x.
        /// </summary>
        private const string RailChildren = "object Track at 0 0.5 0 size 2 0.1 0.1 under @\nobject Top at 4 0 0 size 1 0.1 1 under @\n";

        /// <summary>
        /// The compiler fills path with this file's path, giving data/joint next to the test
        /// sources.
        /// </summary>
        private static string DataDir([CallerFilePath] string path = "") => Path.Combine(Path.GetDirectoryName(path), "data", "joint");

        // A part with a JointComponent read from data/joint/CONFIG.json; "@" in children is the part.
        private static string Part(string name, int x, string config, string children = "", int detect = 1, string uuid = null) =>
            $"object {name} at {x} 0 0 size 0.2 0.2 0.2\n{children.Replace("@", name)}" +
            $"attr {name} JointPointConfig {Data}/{config}.json\nattr {name} JointDetectType {detect}\n" +
            $"attr {name} LUA_OBJECT_UUID {uuid ?? name}\nability {name} Joint\n";

        /// <summary>
        /// Registers one handler per event name on the actor, each appending "EVENT otherId" to
        /// log; returning the same list lets calls nest so events from two actors interleave in one
        /// ordered log. The cast assumes every listed event passes JointPointEmitEventArgs.
        /// </summary>
        private static List<string> Listen(List<string> log, string name, params string[] events)
        {
            foreach (var e in events)
            {
                // The foreach variable is fresh on each pass, so each handler writes its own event
                // name.
                Lab.Actor(name).RegisterEvent(e, p => log.Add($"{e} {((JointPointEmitEventArgs)p).otherId}"));
            }
            return log;
        }

        /// <summary>
        /// Doubled braces give literal braces, so Joint("B","Socket","P","Plug") yields: event B
        /// JOINT {"selfTag":"Socket","otherId":"P","otherTag":"Plug"}.
        /// </summary>
        private static string Joint(string self, string selfTag, string other, string otherTag) =>
            $"event {self} JOINT {{\"selfTag\":\"{selfTag}\",\"otherId\":\"{other}\",\"otherTag\":\"{otherTag}\"}}";

        /// <summary>
        /// The be-jointed side sits on the part's own object.
        /// </summary>
        private static BeJointedPointComponent Be(string name) => Lab.Object(name).GetComponent<BeJointedPointComponent>();

        /// <summary>
        /// Joint points sit on named child nodes, so the lookup goes through transform.Find.
        /// </summary>
        private static JointPointComponent Point(string name, string child) => Lab.Object(name).transform.Find(child).GetComponent<JointPointComponent>();

        /// <summary>
        /// With Parents null the comparison is null &gt; 0, which is false, so a missing list and
        /// an empty one both read as not joined.
        /// </summary>
        private static bool Joined(string name) => Be(name).Parents?.Count > 0;

        private static void AssertAt(string name, float x, float y, float z)
        {
            var p = Lab.Object(name).transform.position;
            // Compares all three coordinates element by element within 1e-3, so float drift from
            // following and clamping does not fail the check.
            Assert.Equal(new[] { x, y, z }, new[] { p.x, p.y, p.z }, (a, b) => Mathf.Abs(a - b) < 1e-3f);
        }

        [Fact]
        public void Setup_PutsPointsOnTheNamedChildren_AndRegistersThem()
        {
            // The rail uses the default detect type 1 and the slider uses 0; the assertions below
            // expect BoundsIntersects and Visual from them.
            new Lab().Run(Part("JointSetRail", 300, "rail", RailChildren) + Part("JointSetSlider", 303, "slider", "", 0));
            var points = Lab.Object("JointSetRail").GetComponent<JointComponent>().GetJointPointComponents();
            Assert.Equal(new[] { "Track", "Top" }, points.Select(p => p.name));
            // Combined tags are object type and tag joined by a dash, so type 3 with Rail gives
            // "3-Rail".
            Assert.Equal(new[] { "3-Rail", "3-Plate" }, points.Select(p => p.CombinedTag));
            Assert.IsType<LineJointConstraint>(points[0].Constraint);
            Assert.IsType<RectanglePlaneJointConstraint>(points[1].Constraint);
            Assert.Equal(FinderStrategyType.BoundsIntersects, points[0].FinderStrategyType);
            var shoe = Be("JointSetSlider");
            Assert.Equal("4-Shoe", shoe.CombinedTag);
            Assert.Equal(FinderStrategyType.Visual, shoe.FinderStrategyType);

            // CombineTag must run before the query so the manager matches on "3-Rail"; finding the
            // rail's Track point and the slider's shoe shows both registered with the manager
            // during setup.
            var rail = new CanJointThisPoint { Tag = "Rail", LabObjType = 3 };
            rail.CombineTag();
            var found = new HashSet<JointPointComponent>();
            var foundBe = new HashSet<BeJointedPointComponent>();
            JointPointManager.Instance.FindUsefulJointPoints(ref found, null, new[] { rail });
            JointPointManager.Instance.FindUsefulBeJointedPoints(ref foundBe, null);
            Assert.Contains(points[0], found);
            Assert.Contains(shoe, foundBe);
        }

        [Fact]
        public void Setup_WithoutTheNamedNodeSkipsThePoint_AndATakenIdDestroysTheComponent()
        {
            // JointNoNode names the socket config but has no Socket child, so it ends with no
            // points; JointTwin claims JointNoNode's uuid, and the wait gives the deferred Destroy
            // a frame to remove its JointComponent.
            new Lab().Run(Part("JointNoNode", 305, "socket") + Part("JointTwin", 307, "socket", SocketChild, 1, "JointNoNode") + "wait 0.05");
            Assert.Empty(Lab.Object("JointNoNode").GetComponent<JointComponent>().GetJointPointComponents());
            Assert.Null(Lab.Object("JointTwin").GetComponent<JointComponent>());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void DragOntoSocket_ShowsGuideAndGhost_SnapsAndFollows(int detect)
        {
            string b = "JointDragBase" + detect, p = "JointDragPlug" + detect;
            // Each detect type gets its own names and x (310, 320, 330).
            int x = 310 + 10 * detect;
            var lab = new Lab();
            lab.Run(Part(b, x, "socket", SocketChild, detect) + Part(p, x + 3, "plug", "", detect) + "wait 0.1");
            // Config reaches only 0 and 1: the Overlap finder is set by hand.
            if (detect == 2) Be(p).FinderStrategyType = FinderStrategyType.Overlap;
            // One log gathers the socket's three preview and join events and the plug's
            // OnBeJointed, so their relative order can be asserted.
            var log = Listen(Listen(new List<string>(), b, "OnBeforePreJoint", "OnPreJoint", "OnJoint"), p, "OnBeJointed");
            var socket = Lab.Object(b).transform.Find("Socket");

            // Starting the drag places the guide marker under the socket at scale 0.08.
            lab.Run($"move {p} begin");
            var marker = socket.Find("JointPointEffect(Clone)");
            Assert.Equal(0.08f, marker.localScale.x, 3);
            // Hovering near the socket adds a ghost preview and hides the marker's Effect child.
            lab.Run($"move {p} to {x}.05 0.65 0");
            Assert.NotNull(socket.GetComponentInChildren<GhostComponent>());
            Assert.False(marker.Find("Effect").gameObject.activeSelf);
            // Releasing removes the ghost, takes the marker out from under the socket and snaps
            // the plug to 0.7 high, turned 90 degrees about y. OnPreJoint is listened for but must
            // not appear in the expected log.
            lab.Run($"move {p} end\nwait 0.05");
            Assert.Null(socket.GetComponentInChildren<GhostComponent>());
            Assert.NotSame(socket, marker.parent);
            AssertAt(p, x, 0.7f, 0);
            Assert.Equal(90f, Lab.Object(p).transform.eulerAngles.y, 3);
            Assert.Equal(new[] { $"OnBeforePreJoint {p}", $"OnJoint {p}", $"OnBeJointed {b}" }, log);

            // Moving the base up to 2 carries the plug along, keeping its 0.7 offset: 2.7.
            lab.Run($"move {b} begin\nmove {b} to {x} 2 0\nmove {b} end\nwait 0.05");
            AssertAt(p, x, 2.7f, 0);
        }

        [Fact]
        public void GuideMarker_EffectComesBack_WhenThePartLeavesTheSocket()
        {
            var lab = new Lab();
            // The plug is never released: it hovers over the socket, then goes back to where it
            // started, and the Effect child must be showing again.
            lab.Run(Part("JointMarkBase", 420, "socket", SocketChild) + Part("JointMarkPlug", 423, "plug") + "wait 0.1\n" +
                    "move JointMarkPlug begin\nmove JointMarkPlug to 420.05 0.65 0\nmove JointMarkPlug to 423 0 0");
            Assert.True(Lab.Object("JointMarkBase").transform.Find("Socket/JointPointEffect(Clone)/Effect").gameObject.activeSelf);
        }

        [Fact]
        public void Preview_OnTheDragAfterAJoin_StartsAfresh()
        {
            string b = "JointAgainBase", p = "JointAgainPlug";
            var lab = new Lab();
            lab.Run(Part(b, 430, "socket", SocketChild) + Part(p, 433, "plug") + "wait 0.1\n" +
                    $"move {p} begin\nmove {p} to 430.05 0.65 0\nmove {p} end");
            // The log starts after the first join, so its first entry must come from the second
            // drag's new preview.
            var log = Listen(new List<string>(), b, "OnBeforePreJoint", "OnPreJoint");
            lab.Run($"move {p} begin\nmove {p} to 430.05 0.65 0");
            Assert.Equal($"OnBeforePreJoint {p}", log.First());
            Assert.False(Lab.Object(b).transform.Find("Socket/JointPointEffect(Clone)/Effect").gameObject.activeSelf);
        }

        [Fact]
        public void OpenDetectSocket_DraggedOntoAPart_TakesIt_ByItsWholeBounds()
        {
            var lab = new Lab();
            // The cap config puts the point on the cap itself, so dropping the cap at 333, 0.5
            // takes the plug below it at 0.3.
            lab.Run(Part("JointCap", 330, "cap", "object Handle at 0 -0.5 0 size 0.2 0.2 0.2 under @\n") + Part("JointCapPlug", 333, "plug") + "wait 0.1\n" +
                    "move JointCap begin\nmove JointCap to 333 0.5 0\nmove JointCap end");
            AssertAt("JointCapPlug", 333, 0.3f, 0);
            // The parent must be the cap's own JointPointComponent, not one on its Handle child.
            Assert.Same(Lab.Object("JointCap").GetComponent<JointPointComponent>(), Be("JointCapPlug").Parents.Single());
            // Moved to 335, 1 the cap keeps the plug 0.2 below: 0.8.
            lab.Run("move JointCap begin\nmove JointCap to 335 1 0\nmove JointCap end\nwait 0.05");
            AssertAt("JointCapPlug", 335, 0.8f, 0);
        }

        [Fact]
        public void PointsOnChildNodes_HookTheActorsMoveComponent()
        {
            var lab = new Lab();
            // Both actors carry their points on child nodes (Rim, Shoe). After joining, the cart
            // is dragged to 415, 0.9, 0.3 and must stay on the track at its +x end, 411, at height
            // 0.6.
            lab.Run(Part("JointRimCap", 400, "rimcap", "object Rim at 0 -0.1 0 size 0.2 0.05 0.2 under @\n") + Part("JointRimPlug", 403, "plug") +
                    Part("JointCartRail", 410, "rail", RailChildren) + Part("JointCart", 413, "cart", "object Shoe at 0 -0.1 0 size 0.1 0.05 0.1 under @\n") +
                    "wait 0.1\nmove JointRimCap begin\nmove JointRimCap to 403 0.1 0\nmove JointRimCap end\n" +
                    "move JointCart begin\nmove JointCart to 410.2 0.55 0\nmove JointCart end\nmove JointCart begin\nmove JointCart to 415 0.9 0.3");
            AssertAt("JointRimPlug", 403, -0.2f, 0);
            AssertAt("JointCart", 411, 0.6f, 0);
        }

        [Fact]
        public void LineSlide_StaysOnTheAxis_StopsAtABlockedEnd_EscapesPastAnOpenOne()
        {
            var lab = new Lab();
            // The slider is released over the track and snaps to 340.2, 0.6.
            lab.Run(Part("JointLineRail", 340, "rail", RailChildren) + Part("JointLineSlider", 343, "slider") + "wait 0.1\n" +
                    "move JointLineSlider begin\nmove JointLineSlider to 340.2 0.55 0\nmove JointLineSlider end");
            // Listening starts after the join, so only the later disjoint is logged.
            var log = Listen(new List<string>(), "JointLineSlider", "OnBeDisjointed");
            AssertAt("JointLineSlider", 340.2f, 0.6f, 0);
            // A drag off the axis keeps only the x part: y stays 0.6 and z 0.
            lab.Run("move JointLineSlider begin\nmove JointLineSlider to 340.5 0.9 0.3");
            AssertAt("JointLineSlider", 340.5f, 0.6f, 0);
            // Past the +x end, x stops at 341, the track end, and the slider stays joined.
            lab.Run("move JointLineSlider to 345 0.9 0.3");
            AssertAt("JointLineSlider", 341, 0.6f, 0);
            Assert.True(Joined("JointLineSlider"));
            // Past the -x end the slider comes off, logging exactly one OnBeDisjointed.
            lab.Run("move JointLineSlider to 335 0.9 0.3\nmove JointLineSlider end");
            Assert.False(Joined("JointLineSlider"));
            Assert.Equal(new[] { "OnBeDisjointed JointLineRail" }, log);
        }

        [Fact]
        public void PlaneSlide_ClampsAtBlockedEdges_EscapesPastAnOpenOne()
        {
            var lab = new Lab();
            // Top sits at 354 and is 1 wide, so its edges are x 353.5 to 354.5 and z -0.5 to 0.5;
            // the slider joins on it at height 0.1.
            lab.Run(Part("JointPlateRail", 350, "rail", RailChildren) + Part("JointPlateSlider", 353, "slider") + "wait 0.1\n" +
                    "move JointPlateSlider begin\nmove JointPlateSlider to 354.2 0 0.1\nmove JointPlateSlider end\n" +
                    "move JointPlateSlider begin\nmove JointPlateSlider to 354.4 0 0.3");
            AssertAt("JointPlateSlider", 354.4f, 0.1f, 0.3f);
            // Asked for 356, 3 it stops at the corner 354.5, 0.5.
            lab.Run("move JointPlateSlider to 356 0 3");
            AssertAt("JointPlateSlider", 354.5f, 0.1f, 0.5f);
            // Past the -z edge it leaves the plate and stays where it was dragged.
            lab.Run("move JointPlateSlider to 354 0 -3\nmove JointPlateSlider end");
            Assert.False(Joined("JointPlateSlider"));
            AssertAt("JointPlateSlider", 354, 0.1f, -3);
        }

        [Fact]
        public void ComeApart_ByDrag_Events_AndDestroy()
        {
            string b = "JointApartBase", p = "JointApartPlug";
            var lab = new Lab();
            lab.Run(Part(b, 360, "socket", SocketChild) + Part(p, 363, "plug") + "wait 0.1\n" +
                    $"move {p} begin\nmove {p} to 360.05 0.65 0\nmove {p} end");
            // Listening starts after the first drag join, so the counts below cover its drag
            // apart, six loop rounds and the final join.
            var log = Listen(Listen(new List<string>(), b, "OnDisjoint"), p, "OnBeDisjointed", "OnBeJointed");
            var socket = Point(b, "Socket");
            lab.Run($"move {p} begin\nmove {p} to 363 0 0\nmove {p} end");
            Assert.False(Joined(p));
            // JSON bodies without their outer braces, from the socket side and the plug side; the
            // commands wrap them in doubled braces.
            var sel = $"\"selfTag\":\"Socket\",\"otherId\":\"{p}\",\"otherTag\":\"Plug\"";
            var beSel = $"\"selfTag\":\"Plug\",\"otherId\":\"{b}\",\"otherTag\":\"Socket\"";
            foreach (var cmd in new[]
            {
                $"event {b} DISJOINT_ALL", $"event {b} DISJOINT_ALL_BY_TAG {{{sel}}}", $"event {b} DISJOINT_ALL_BY_ENTITYID_AND_TAG {{{sel}}}",
                $"event {p} BE_JOINTED_POINT_DISJOINT_ALL", $"event {p} BE_JOINTED_POINT_DISJOINT_ALL_BY_TAG {{{beSel}}}",
                $"event {p} BE_JOINTED_POINT_DISJOINT_ALL_BY_ENTITYID_AND_TAG {{{beSel}}}",
            })
            {
                // Joining a plug already in its socket changes nothing.
                lab.Run(Joint(b, "Socket", p, "Plug") + "\n" + Joint(b, "Socket", p, "Plug"));
                Assert.True(Joined(p));
                lab.Run(cmd);
                Assert.False(Joined(p), cmd);
                // Each way of disjoining must free the socket for the plug's tag again.
                Assert.True(socket.CanJoint("2-Plug", 1), cmd);
            }
            lab.Run(Joint(b, "Socket", p, "Plug"));
            // Destroying a joined plug must also free the socket; the wait lets the deferred
            // Destroy run.
            Object.Destroy(Lab.Object(p));
            lab.Run("wait 0.05");
            Assert.True(socket.CanJoint("2-Plug", 1));
            // Disjoints: one from the drag, one per each of the six commands, one from the
            // destroy, 8 in all. Joins: six loop rounds plus the final one make 7, which also
            // shows each round's second JOINT added none.
            Assert.Equal(8, log.Count(l => l == $"OnDisjoint {p}"));
            Assert.Equal(8, log.Count(l => l == $"OnBeDisjointed {b}"));
            Assert.Equal(7, log.Count(l => l == $"OnBeJointed {b}"));
        }

        [Fact]
        public void ScriptControl_MaxCount_OpenDetect_ExecuteDetect()
        {
            string b = "JointCtlBase", p = "JointCtlPlug";
            var lab = new Lab();
            // The plug's detection is turned off before it is dropped on the socket, so the drop
            // joins nothing.
            lab.Run(Part(b, 370, "socket", SocketChild) + Part(p, 373, "plug") + Part("JointCtlCap", 376, "cap") + "wait 0.1\n" +
                    $"event {p} BE_JOINTED_POINT_OPEN_DETECT {{\"selfTag\":\"Plug\",\"enable\":false}}\n" +
                    $"move {p} begin\nmove {p} to 370.05 0.65 0\nmove {p} end");
            Assert.False(Joined(p));
            // With the socket's maximum at 0 an explicit detect still joins nothing; the detect is
            // sent once as a bare tag and once as {"tag":...}.
            lab.Run($"event {b} MODIFY_JOINT_POINT_JOINT_MAX_COUNT {{\"selfTag\":\"Socket\",\"maxCount\":0}}\n" +
                    $"event {p} BE_JOINTED_POINT_EXECUTE_JOINT_DETECT Plug");
            Assert.False(Joined(p));
            // With the maximum at 1 the explicit detect joins and snaps the plug to 0.7.
            lab.Run($"event {b} MODIFY_JOINT_POINT_JOINT_MAX_COUNT {{\"selfTag\":\"Socket\",\"maxCount\":1}}\n" +
                    $"event {p} BE_JOINTED_POINT_EXECUTE_JOINT_DETECT {{\"tag\":\"Plug\"}}");
            Assert.True(Joined(p));
            AssertAt(p, 370, 0.7f, 0);

            // The cap's own detection is off, so dropping it over the plug does nothing until the
            // cap runs a detect by hand.
            lab.Run($"event {b} DISJOINT_ALL\nevent JointCtlCap JOINT_POINT_OPEN_DETECT {{\"selfTag\":\"Cap\",\"enable\":false}}\n" +
                    $"move JointCtlCap begin\nmove JointCtlCap to 370 0.9 0\nmove JointCtlCap end");
            Assert.False(Joined(p));
            lab.Run("event JointCtlCap JOINT_POINT_EXECUTE_JOINT_DETECT Cap");
            Assert.Same(Lab.Object("JointCtlCap").GetComponent<JointPointComponent>(), Be(p).Parents.Single());
        }

        [Fact]
        public void ScriptControl_ConstraintEvents_RejointWithTheNewRules()
        {
            string r = "JointConRail", s = "JointConSlider";
            var lab = new Lab();
            // The JOINT event alone places the slider at 381, 0.6, with no drag.
            lab.Run(Part(r, 380, "rail", RailChildren) + Part(s, 383, "slider") + "wait 0.1\n" + Joint(r, "Rail", s, "Shoe"));
            AssertAt(s, 381, 0.6f, 0);
            // A constraint JSON held as an escaped string inside the event JSON; "{0}" is swapped
            // with Replace, giving Min -v and Max v on the X axis. The key spellings are those the
            // events read.
            const string line = "\"selfTag\":\"Shoe\",\"otherTag\":\"Rail\",\"otherObjType\":3,\"constriant\":\"{\\\"JointType\\\":\\\"Line\\\",\\\"JointAxis\\\":\\\"X\\\",\\\"Min\\\":-{0},\\\"Max\\\":{0}}\"";
            // With limits of ±0.2 the slider is pulled from 381 back to 380.2, and a drag toward
            // 385 cannot pass it.
            lab.Run($"event {s} MODIFY_OVERRIDE_JOINT_CONSTRIANT {{{line.Replace("{0}", "0.2")}}}");
            AssertAt(s, 380.2f, 0.6f, 0);
            lab.Run($"move {s} begin\nmove {s} to 385 0.6 0\nmove {s} end");
            AssertAt(s, 380.2f, 0.6f, 0);
            // The slide clamp set to ±0.5 lets the same drag reach 380.5.
            lab.Run($"event {s} MODIFY_SLIDE_CLAMP_CONSTRIANT {{{line.Replace("{0}", "0.5")}}}\n" +
                    $"move {s} begin\nmove {s} to 385 0.6 0\nmove {s} end");
            AssertAt(s, 380.5f, 0.6f, 0);

            // With the slide clamp turned off and the rail moved to y 1, the slider ends at 380.2,
            // 1.6, then starting a drag leaves it unjoined.
            lab.Run($"event {s} OPEN_SLIDE_CLAMP {{\"selfTag\":\"Shoe\",\"otherTag\":\"Rail\",\"otherObjType\":3,\"enable\":false}}\n" +
                    $"move {r} begin\nmove {r} to 380 1 0\nmove {r} end\nwait 0.05");
            AssertAt(s, 380.2f, 1.6f, 0);
            lab.Run($"move {s} begin");
            Assert.False(Joined(s));

            // The letter keys change no rules, whatever the part is called.
            lab.Run(Part("BoLiPianElement", 388, "glass") + "key A down\nwait 0.04\nkey A up");
            // The glass part's point must keep a null JointConstraint after the key press.
            Assert.Null(Be("BoLiPianElement").FindCanJointThisPoint("4342-BoLiGaiAbsorbPoint").JointConstraint);
        }

        [Fact]
        public void WhileDetectingInADrag_DisjointAll_CopesWithParentsLeaving()
        {
            string r = "JointTwoRail", s = "JointTwoSlider";
            var lab = new Lab();
            // While a drag with detection on is running, the slider is joined to both rail points
            // and then disjoined from all; the output must hold no "error" and nothing stays
            // joined.
            lab.Run(Part(r, 386, "rail", RailChildren) + Part(s, 389, "slider") + "wait 0.1\n" +
                    $"event {s} BE_JOINTED_POINT_OPEN_DETECT {{\"selfTag\":\"Shoe\",\"enable\":true}}\nmove {s} begin\n" +
                    Joint(r, "Rail", s, "Shoe") + "\n" + Joint(r, "Plate", s, "Shoe") + $"\nevent {s} BE_JOINTED_POINT_DISJOINT_ALL");
            Assert.DoesNotContain("error", lab.Output);
            Assert.False(Joined(s));
        }

        [Fact]
        public void FinalPick_KeepsThePerTagMaximum_WhenTheSocketFilledDuringTheDrag()
        {
            string r = "JointTagRail", a = "JointTagA", b = "JointTagB";
            var lab = new Lab();
            // Slider a joins the rail by event during b's drag, so when b is released over the
            // track, 389.5, the rail has no room left for b.
            lab.Run(Part(r, 390, "rail", RailChildren) + Part(a, 393, "slider") + Part(b, 396, "slider") + "wait 0.1\n" +
                    $"move {b} begin\n{Joint(r, "Rail", a, "Shoe")}\nmove {b} to 389.5 0.55 0\nmove {b} end");
            Assert.True(Joined(a));
            Assert.False(Joined(b));
        }
    }
}
