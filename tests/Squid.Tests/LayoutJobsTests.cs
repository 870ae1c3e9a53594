/*
 * Tests that drive the layout editor the way a user does, through EditorSession commands: menus,
 * synthetic window events, toolbar clicks and typed inspector fields. Afterwards they check asset
 * paths, the editor's selection, control geometry and the names and positions of undo steps.
 * Window points map to canvas points 25 pixels higher (a drop at window (200,150) lands at
 * (200,125)), and a dropped button is 100 by 100, which is how the click coordinates below are
 * chosen. The editor's state is static, so each test relies on the fresh session below to start
 * clean.
 */
using System.Collections.Generic;
using Squid.Editor;
using UnityEditor;
using Xunit;

namespace Squid.Tests
{
    /// <summary>
    /// The layout editor's jobs, run as a user runs them from the example program.
    /// </summary>
    public class LayoutJobsTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this field gives every test
        /// its own session: a cleared selection, no open windows and no renderer.
        /// </summary>
        private readonly EditorSession e = new EditorSession();

        [Fact]
        public void CreatesALayoutAssetBesideTheOthers()
        {
            // Nothing is selected first, so the asset is created at the default place and not
            // beside some selected asset.
            e.Run("select none", "menu \"Assets/Create/Squid Layout\"");
            SquidLayout first = Selection.activeObject as SquidLayout;
            e.Run("menu \"Assets/Create/Squid Layout\"");
            SquidLayout second = Selection.activeObject as SquidLayout;

            Assert.NotNull(first);
            Assert.StartsWith("Assets/New Squid.SquidLayout", AssetDatabase.GetAssetPath(first));
            Assert.NotEqual(AssetDatabase.GetAssetPath(first), AssetDatabase.GetAssetPath(second));

            // Beside a selected asset in a folder of its own, numbered once the name is taken.
            e.Run("texture \"Assets/Beside/dial.png\" 64 64", "select \"Assets/Beside/dial.png\"",
                "menu \"Assets/Create/Squid Layout\"", "menu \"Assets/Create/Squid Layout\"");
            // The second create in the same folder finds the plain name taken and appends " 1".
            Assert.Equal("Assets/Beside/New Squid.SquidLayout 1.asset", AssetDatabase.GetAssetPath(Selection.activeObject));
            Assert.NotNull(AssetDatabase.LoadAssetAtPath("Assets/Beside/New Squid.SquidLayout.asset", typeof(SquidLayout)));
        }

        [Fact]
        public void ClickCtrlClickAndRubberBandSelect()
        {
            // Button a covers canvas x 120..220, y 75..175, which is window y 100..200. Button b
            // covers window (300..400, 300..400).
            SquidLayout layout = e.NewLayout();
            Button a = e.Drop(120, 100);
            Button b = e.Drop(300, 300);

            e.Run("event SquidEditor mousedown 150 150", "event SquidEditor mouseup 150 150");
            Assert.Equal(new Control[] { a }, SquidEditor.Selection);

            // Holding LeftControl around the click adds b to the selection instead of replacing
            // it.
            e.Run("event SquidEditor keydown LeftControl", "event SquidEditor mousedown 350 350",
                "event SquidEditor mouseup 350 350", "event SquidEditor keyup LeftControl");
            Assert.Equal(new Control[] { a, b }, SquidEditor.Selection);

            // Window (700,550) hits no control, so a plain click there clears the selection.
            e.Run("event SquidEditor mousedown 700 550", "event SquidEditor mouseup 700 550");
            Assert.Empty(SquidEditor.Selection);

            // The first click after the selection was cleared selects, though the old frame was there.
            e.Run("event SquidEditor mousedown 150 150", "event SquidEditor mouseup 150 150");
            Assert.Equal(new Control[] { a }, SquidEditor.Selection);

            // The rubber band runs from canvas (100,55) to (250,225). It encloses all of a but
            // only part of b, so only a is selected on release.
            e.Run("event SquidEditor mousedown 100 80", "event SquidEditor mousedrag 250 250");
            Assert.Contains(layout.Desktop.Controls, c => c is SelectionRect);
            // While the band is dragged, a strip 150 wide and 1 high is drawn at the press point,
            // in window coordinates.
            Assert.Contains(e.Drawn("SquidEditor"), c => c.Rect.Equals(new UnityEngine.Rect(100, 80, 150, 1)));
            e.Run("event SquidEditor mouseup 250 250");
            Assert.Equal(new Control[] { a }, SquidEditor.Selection);
        }

        [Fact]
        public void DropsAControlFromTheToolbox()
        {
            SquidLayout layout = e.NewLayout();
            Button button = e.Drop(200, 150);

            Assert.Same(layout.Desktop, button.Parent);
            // Window y 150 becomes canvas y 125; x is unchanged.
            Assert.Equal(new Point(200, 125), button.Position);
            Assert.Equal("button", button.Style);
            Assert.Equal("Add control", layout.UndoRedo.GetName(layout.UndoRedo.Pointer));
        }

        [Fact]
        public void HandlesMoveAndResizeAndOneUndoRestores()
        {
            SquidLayout layout = e.NewLayout();
            Button a = e.Drop(120, 100);
            // The first press and release selects a; the second press starts a move. The two drags
            // add up to (30,20), so (120,75) becomes (150,95), recorded as one undo step.
            e.Run("event SquidEditor mousedown 170 150", "event SquidEditor mouseup 170 150",
                "event SquidEditor mousedown 170 150", "event SquidEditor mousedrag 190 160",
                "event SquidEditor mousedrag 200 170", "event SquidEditor mouseup 200 170");
            Assert.Equal(new Point(150, 95), a.Position);
            Assert.Equal("Move controls", layout.UndoRedo.GetName(layout.UndoRedo.Pointer));

            // Window (250,220) is canvas (250,195), the bottom-right corner of a after the move.
            // Dragging by (20,30) gives 120 by 130.
            e.Run("event SquidEditor mousedown 250 220", "event SquidEditor mousedrag 270 250", "event SquidEditor mouseup 270 250");
            Assert.Equal(new Point(120, 130), a.Size);
            Assert.Equal("Resize controls", layout.UndoRedo.GetName(layout.UndoRedo.Pointer));

            // One undo reverts only the resize; the earlier move stays.
            e.Run("menu Squid/Undo");
            Assert.Equal(new Point(100, 100), a.Size);
            Assert.Equal(new Point(150, 95), a.Position);
        }

        /// <summary>
        /// The controls start as A (10,10,50,20), B (130,40,30,60) and C (70,100,40,40), with union
        /// bounds x 10..160 and y 10..140. Aligns go to those bounds: right edges meet at 160,
        /// centres at 85. "Same" takes the largest: width 50, height 60. In x order A, C, B,
        /// increase/decrease shifts C by 1 and B by 2. Equal spacing splits (150 − 120) into gaps
        /// of 15; remove spacing butts the controls together.
        /// </summary>
        [Theory]
        [InlineData("Align left", "10 10 50 20, 10 40 30 60, 10 100 40 40")]
        [InlineData("Align center", "60 10 50 20, 70 40 30 60, 65 100 40 40")]
        [InlineData("Align right", "110 10 50 20, 130 40 30 60, 120 100 40 40")]
        [InlineData("Align top", "10 10 50 20, 130 10 30 60, 70 10 40 40")]
        [InlineData("Align middle", "10 65 50 20, 130 45 30 60, 70 55 40 40")]
        [InlineData("Align bottom", "10 120 50 20, 130 80 30 60, 70 100 40 40")]
        [InlineData("Make same width", "10 10 50 20, 130 40 50 60, 70 100 50 40")]
        [InlineData("Make same height", "10 10 50 60, 130 40 30 60, 70 100 40 60")]
        [InlineData("Make same size", "10 10 50 60, 130 40 50 60, 70 100 50 60")]
        [InlineData("Increase horizontal spacing", "10 10 50 20, 132 40 30 60, 71 100 40 40")]
        [InlineData("Decrease horizontal spacing", "10 10 50 20, 128 40 30 60, 69 100 40 40")]
        [InlineData("Equal horizontal spacing", "10 10 50 20, 130 40 30 60, 75 100 40 40")]
        [InlineData("Remove horizontal spacing", "10 10 50 20, 100 40 30 60, 60 100 40 40")]
        [InlineData("Increase vertical spacing", "10 10 50 20, 130 41 30 60, 70 102 40 40")]
        [InlineData("Decrease vertical spacing", "10 10 50 20, 130 39 30 60, 70 98 40 40")]
        [InlineData("Equal vertical spacing", "10 10 50 20, 130 35 30 60, 70 100 40 40")]
        [InlineData("Remove vertical spacing", "10 10 50 20, 130 30 30 60, 70 90 40 40")]
        public void LayoutToolsPlaceTheSelection(string tool, string expected)
        {
            SquidLayout layout = e.NewLayout();
            // Dropped far apart, so each lands on the desktop; the loop then places them directly,
            // which records no undo step.
            List<Button> buttons = new List<Button> { e.Drop(100, 100), e.Drop(200, 200), e.Drop(300, 300) };
            int[][] placed = { new[] { 10, 10, 50, 20 }, new[] { 130, 40, 30, 60 }, new[] { 70, 100, 40, 40 } };
            for (int i = 0; i < 3; i++)
            {
                buttons[i].Position = new Point(placed[i][0], placed[i][1]);
                buttons[i].Size = new Point(placed[i][2], placed[i][3]);
            }
            // The band from canvas (5,5) to (400,375) encloses all three controls.
            e.Run("event SquidEditor mousedown 5 30", "event SquidEditor mousedrag 400 400", "event SquidEditor mouseup 400 400");
            Assert.Equal(3, SquidEditor.Selection.Count);

            e.Run("click SquidEditor \"" + tool + "\"");

            string actual = string.Join(", ", buttons.ConvertAll(b => b.Position.x + " " + b.Position.y + " " + b.Size.x + " " + b.Size.y));
            Assert.Equal(expected, actual);
            // Three "Add control" steps plus the tool's one step make pointer 4; the selection
            // itself adds no step.
            Assert.Equal(4, layout.UndoRedo.Pointer);
        }

        [Fact]
        public void CutCopyPasteAndDeleteFollowTheSelection()
        {
            SquidLayout layout = e.NewLayout();
            Button a = e.Drop(120, 100);
            Button b = e.Drop(400, 300);
            a.Text = "hello";
            // With nothing selected, every clipboard command answers "disabled".
            Assert.Equal("disabled", e.Answer("menu Squid/Copy"));
            Assert.Equal("disabled", e.Answer("menu Squid/Cut"));
            Assert.Equal("disabled", e.Answer("menu Squid/Delete"));

            // The paste is a new control at the same position as a, with its text copied, and it
            // becomes the selection.
            e.Run("event SquidEditor mousedown 150 150", "event SquidEditor mouseup 150 150", "menu Squid/Copy", "menu Squid/Paste");
            Button pasted = (Button)SquidEditor.Selection[0];
            Assert.NotSame(a, pasted);
            Assert.Same(layout.Desktop, pasted.Parent);
            Assert.Equal(a.Position, pasted.Position);
            Assert.Equal("hello", pasted.Text);

            // Cut removes the pasted control and clears the selection. The following paste still
            // works from the clipboard, with yet another new instance.
            e.Run("menu Squid/Cut");
            Assert.Null(pasted.Parent);
            Assert.Empty(SquidEditor.Selection);
            e.Run("menu Squid/Paste");
            Button again = (Button)SquidEditor.Selection[0];
            Assert.NotSame(pasted, again);

            e.Run("menu Squid/Delete");
            Assert.Null(again.Parent);
            e.Run("menu Squid/Undo");
            Assert.Same(layout.Desktop, again.Parent);

            // Undo puts a deleted control back at its place among its siblings.
            e.Run("event SquidEditor mousedown 450 350", "event SquidEditor mouseup 450 350", "menu Squid/Delete", "menu Squid/Undo");
            // Window (450,350) is canvas (450,325), inside b at (400,275). After delete and undo,
            // b is back second among the buttons, not appended at the end.
            Assert.Equal(new Control[] { a, b, again }, new List<Control>(layout.Desktop.Controls).FindAll(c => c is Button));
        }

        [Fact]
        public void UndoAndRedoFromTheMenuAndTheToolbar()
        {
            SquidLayout layout = e.NewLayout();
            // A fresh layout's history holds only its start, so there is nothing to undo or redo.
            Assert.Equal("disabled", e.Answer("menu Squid/Undo"));
            Assert.Equal("disabled", e.Answer("menu Squid/Redo"));

            Button a = e.Drop(120, 100);
            e.Run("menu Squid/Undo");
            Assert.Null(a.Parent);
            // After the single drop is undone, the pointer is back at the start and Undo is
            // disabled again.
            Assert.Equal("disabled", e.Answer("menu Squid/Undo"));

            e.Run("menu Squid/Redo");
            Assert.Same(layout.Desktop, a.Parent);
            e.Run("click SquidEditor Undo");
            Assert.Null(a.Parent);
            e.Run("click SquidEditor Redo");
            Assert.Same(layout.Desktop, a.Parent);

            // With a skin or nothing selected, the toolbar's Undo and Redo do nothing, and no
            // control of the layout stays selected for the menu.
            e.Run("event SquidEditor mousedown 150 150", "event SquidEditor mouseup 150 150", "menu Squid/Copy",
                "select \"" + AssetDatabase.GetAssetPath(layout.Skin) + "\"");
            // An empty answer means the toolbar button printed nothing, and the following assert
            // shows the layout was not changed.
            Assert.Equal("", e.Answer("click SquidEditor Undo"));
            Assert.Same(layout.Desktop, a.Parent);
            // The clipboard still holds a copy from before, yet Paste is disabled once the skin is
            // the selected asset.
            Assert.Equal("disabled", e.Answer("menu Squid/Delete"));
            Assert.Equal("disabled", e.Answer("menu Squid/Paste"));
            e.Run("select none");
            Assert.Equal("", e.Answer("click SquidEditor Redo"));
        }

        [Fact]
        public void SavedLayoutReadsBackWhenSelectedAgain()
        {
            SquidLayout layout = e.NewLayout();
            Button a = e.Drop(120, 100);
            a.Text = "first";
            e.Drop(300, 300).Size = new Point(40, 20);
            // Save writes the layout; reselecting the asset reads it back into new control
            // instances.
            e.Run("menu Squid/History", "event SquidEditor mousedown 150 150", "event SquidEditor mouseup 150 150",
                "click SquidEditor Save", "select none", "select \"" + AssetDatabase.GetAssetPath(layout) + "\"");

            List<Control> read = new List<Control>(layout.Desktop.Controls).FindAll(c => c is Button);
            Assert.Equal(2, read.Count);
            Assert.NotSame(a, read[0]);
            Assert.Equal("first", ((Button)read[0]).Text);
            // (120,75) is the position a was dropped at, so the saved data keeps it.
            Assert.Equal(new Point(120, 75), read[0].Position);
            Assert.Equal(new Point(40, 20), read[1].Size);
            Assert.Equal("button", read[1].Style);

            // Read back with nothing selected and a history of its own: a press where the old
            // frame was moves nothing.
            Assert.Empty(SquidEditor.Selection);
            Assert.DoesNotContain(layout.Desktop.Controls, c => c is TransformTool);
            // The press at (150,150) falls where a's old transform frame was; because the
            // selection was dropped on reading, it moves nothing.
            e.Run("event SquidEditor mousedown 150 150", "event SquidEditor mousedrag 170 170", "event SquidEditor mouseup 170 170");
            Assert.Equal(0, layout.UndoRedo.Length);
            e.Drop(500, 100);
            // The history after reading back starts over: only its start and the one new drop are
            // listed.
            Assert.Equal(new[] { "Start", "Add control" }, e.Drawn("History").FindAll(c => c.Kind == "Foldout").ConvertAll(c => c.Label));
        }

        [Fact]
        public void ToolboxListsTheVisibleControls()
        {
            e.NewLayout();
            // Only user-placeable controls are listed; the desktop and the editor's own helper
            // controls are left out.
            List<string> labels = e.Drawn("SquidToolbox").ConvertAll(c => c.Label);

            Assert.Contains("Button", labels);
            Assert.Contains("Frame", labels);
            Assert.DoesNotContain("Desktop", labels);
            Assert.DoesNotContain("TransformTool", labels);
            Assert.DoesNotContain("SelectionRect", labels);
            Assert.DoesNotContain("StateButton", labels);

            // The search field filters by name, case ignored, and a listed type is still dragged.
            e.Run("type SquidToolbox \"Available Controls\" fRA");
            labels = e.Drawn("SquidToolbox").ConvertAll(c => c.Label);
            Assert.Contains("Squid", labels);
            Assert.Contains("Frame", labels);
            Assert.DoesNotContain("Button", labels);
            Assert.IsType<Frame>(e.Drop(200, 150, "Frame"));

            e.Run("type SquidToolbox \"Available Controls\" xyz");
            Assert.DoesNotContain("Squid", e.Drawn("SquidToolbox").ConvertAll(c => c.Label));
            // Clicking the field's label control restores the full list.
            e.Run("click SquidToolbox \"Available Controls\"");
            labels = e.Drawn("SquidToolbox").ConvertAll(c => c.Label);
            Assert.Contains("Button", labels);
            Assert.Contains("Frame", labels);

            // A press away from the items lets go of the one picked before: a drag there starts
            // nothing.
            e.Run("event SquidToolbox mousedown @Button", "event SquidToolbox mouseup @Button",
                "event SquidToolbox mousedown 100 300", "event SquidToolbox mousedrag 100 310");
            // The press away from the items drops the earlier pick, so the drag puts no Button
            // type into the drag data.
            Assert.NotEqual(typeof(Button), DragAndDrop.GetGenericData("squid_type"));
        }

        [Fact]
        public void OutlineSelectsReparentsRefusesACycleAndAddsADrop()
        {
            SquidLayout layout = e.NewLayout();
            Button button = e.Drop(120, 100);
            // The second frame is dropped inside the first one, so it becomes a child of it.
            Control outer = e.Drop(300, 100, "Frame");
            Control inner = e.Drop(320, 120, "Frame");
            Assert.Same(outer, inner.Parent);
            // Expanding the Desktop and Frame nodes makes the nested items reachable; "#2" below
            // names the second Frame item, the inner one.
            e.Run("menu Squid/Outline", "click Outline Desktop", "click Outline Frame");

            e.Run("event Outline mousedown @Button");
            Assert.Equal(new Control[] { button }, SquidEditor.Selection);

            e.Run("event Outline mousedrag @Button", "event Outline dragupdated @Frame#2", "event Outline dragperform @Frame#2");
            Assert.Same(inner, button.Parent);
            Assert.Equal("Parent changed", layout.UndoRedo.GetName(layout.UndoRedo.Pointer));

            // Undo puts the button back before the frame, where it was.
            e.Run("menu Squid/Undo");
            // Undo restores the button's old index among the desktop's children as well as its
            // parent.
            Assert.Equal(0, layout.Desktop.Controls.IndexOf(button));
            e.Run("menu Squid/Redo");
            Assert.Same(inner, button.Parent);

            // Dragging the outer frame onto its own child would make a cycle, so it is refused and
            // the frame stays on the desktop.
            e.Run("event Outline mousedown @Frame", "event Outline mousedrag @Frame", "event Outline dragupdated @Frame#2", "event Outline dragperform @Frame#2");
            Assert.Same(layout.Desktop, outer.Parent);

            e.Run("event SquidToolbox mousedown @Button", "event SquidToolbox mousedrag @Button",
                "event Outline dragupdated @Desktop", "event Outline dragperform @Desktop");
            // A toolbox drop onto the outline records its step as "Add controls".
            Assert.Equal("Add controls", layout.UndoRedo.GetName(layout.UndoRedo.Pointer));
            // The desktop keeps the outer frame and the newly dropped button; the first button now
            // lives inside the inner frame.
            Assert.Equal(2, new List<Control>(layout.Desktop.Controls).FindAll(c => !(c is TransformTool)).Count);
        }

        [Fact]
        public void HistoryListsTheStepsAndMarksTheCurrentOne()
        {
            e.NewLayout();
            e.Drop(120, 100);
            e.Drop(300, 300);
            e.Run("menu Squid/Undo", "menu Squid/History");

            List<GuiCall> drawn = e.Drawn("History");
            List<GuiCall> rows = drawn.FindAll(c => c.Kind == "Foldout");
            // The undone step is still listed, so redo remains visible.
            Assert.Equal(new[] { "Start", "Add control", "Add control" }, rows.ConvertAll(c => c.Label));
            GuiCall mark = drawn.Find(c => c.Kind == "DrawTexture");
            // The marker texture sits on the row of the current step: the first "Add control",
            // pointer 1 after the undo.
            Assert.Equal(rows[1].Rect.y, mark.Rect.y);
        }

        [Fact]
        public void InspectorEditsTwoControlsWithUndoAndOffersTheSkinStyles()
        {
            SquidLayout layout = e.NewLayout();
            Button a = e.Drop(100, 100);
            Button b = e.Drop(300, 300);
            // The band selects both buttons. The typed size is applied to every selected control
            // only when Return is pressed.
            e.Run("event SquidEditor mousedown 5 30", "event SquidEditor mousedrag 450 450", "event SquidEditor mouseup 450 450",
                "menu Squid/Inspector", "type SquidInspector Size \"40 30\"", "event SquidInspector keydown Return");

            Assert.Equal(new Point(40, 30), a.Size);
            Assert.Equal(new Point(40, 30), b.Size);
            Assert.Equal("Size changed", layout.UndoRedo.GetName(layout.UndoRedo.Pointer));
            e.Run("menu Squid/Undo");
            Assert.Equal(new Point(100, 100), a.Size);
            Assert.Equal(new Point(100, 100), b.Size);

            // An edit after a layout tool is undone to the tool's result.
            e.Run("click SquidEditor \"Align left\"", "type SquidInspector Position \"30 40\"", "event SquidInspector keydown Return", "menu Squid/Undo");
            // Align left moved b from x 300 to a's 100. Undoing the position edit returns to that
            // aligned state, not to the positions from before the align.
            Assert.Equal(new Point(100, 75), a.Position);
            Assert.Equal(new Point(100, 275), b.Position);

            // The style list is the set of style names in the generated skin.
            Assert.Equal(new[] { "button", "frame" }, SquidInspector.StyleSelection);
            // The style is applied on typing, without Return.
            e.Run("type SquidInspector Style frame");
            Assert.Equal("frame", a.Style);
            Assert.Equal("frame", b.Style);

            // An inspector of a type alone inspects no object, so it lists no property.
            Assert.Empty(new InspectorProperties(typeof(Button)).Categories);
        }

        /// <summary>
        /// Read by HandleDock. While it is set, the handler overrides whatever the inspector passes
        /// in; otherwise the value goes through unchanged.
        /// </summary>
        private static DockStyle? forcedDock;

        private static DockStyle HandleDock(PropertyProxy proxy, DockStyle value)
        {
            return forcedDock ?? value;
        }

        /// <summary>
        /// A value type of the test's own, and a control with a property of it.
        /// </summary>
        public struct Needle
        {
            public int Angle;
        }

        private class Dial : Control
        {
            public Needle Needle { get; set; }
        }

        [Fact]
        public void RegisteredHandlerEditsItsType()
        {
            // "show SquidInspector" below redraws the inspector, which calls these handlers for
            // the selected control's properties of those types.
            InspectorProperties.RegisterType<DockStyle>(HandleDock);
            int? forcedAngle = null;
            // The lambda captures the local forcedAngle, so setting it later changes what the next
            // call returns.
            InspectorProperties.RegisterType<Needle>((proxy, value) => forcedAngle.HasValue ? new Needle { Angle = forcedAngle.Value } : value);
            SquidLayout layout = e.NewLayout();
            Button a = e.Drop(100, 100);
            e.Run("event SquidEditor mousedown 150 150", "event SquidEditor mouseup 150 150", "menu Squid/Inspector");

            forcedDock = DockStyle.Left;
            e.Run("show SquidInspector");
            // Reset right after one pass, so later redraws leave Dock alone.
            forcedDock = null;
            Assert.Equal(DockStyle.Left, a.Dock);

            // A lambda handler edits its type, with undo.
            Dial dial = new Dial { Position = new Point(400, 300), Size = new Point(50, 50) };
            // Attached directly, not through the toolbox, so no undo step is recorded for it.
            dial.Parent = layout.Desktop;
            // Window (420,345) is canvas (420,320), inside the dial at (400,300) with size 50.
            e.Run("event SquidEditor mousedown 420 345", "event SquidEditor mouseup 420 345");
            forcedAngle = 90;
            e.Run("event SquidInspector keydown Return");
            forcedAngle = null;
            Assert.Equal(90, dial.Needle.Angle);
            e.Run("menu Squid/Undo");
            // The Needle change was recorded as an undo step, and undo restores the default angle
            // 0.
            Assert.Equal(0, dial.Needle.Angle);
        }
    }
}
