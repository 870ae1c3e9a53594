using System.Collections.Generic;
using System.IO;
using Squid.Editor;
using Squid.Example;
using UnityEditor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Squid.Tests
{
    /// <summary>
    /// Drives the editor through the example program's commands, as a user would. The editor's
    /// state is static, so every test starts from a new asset of its own, an empty selection, and
    /// no window or renderer, as the editor starts.
    /// </summary>
    public class EditorSession
    {
        public readonly StringWriter Output = new StringWriter();
        private readonly Session session;

        public EditorSession()
        {
            session = new Session(Output);
            SquidEditor.Selection.Clear();
            foreach (EditorWindow window in EditorHost.Windows.ToArray())
            {
                window.Close();
            }
            GuiHost.Renderer = null;
        }

        public void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                session.Run(line);
            }
        }

        /// <summary>
        /// Runs one command and gives back what it printed.
        /// </summary>
        public string Answer(string line)
        {
            int start = Output.GetStringBuilder().Length;
            Run(line);
            return Output.ToString().Substring(start).Replace("> " + line + "\n", "").Trim();
        }

        public SquidSkin NewSkin()
        {
            Run("select none", "menu \"Assets/Create/Squid Skin\"");
            return (SquidSkin)Selection.activeObject;
        }

        /// <summary>
        /// A new layout with a generated skin, shown in the editor with its toolbox open.
        /// </summary>
        public SquidLayout NewLayout()
        {
            SquidSkin skin = NewSkin();
            Run("click Inspector \"Generate Default\"", "select none", "menu \"Assets/Create/Squid Layout\"");
            SquidLayout layout = (SquidLayout)Selection.activeObject;
            Run("set \"" + AssetDatabase.GetAssetPath(layout) + "\" Skin \"" + AssetDatabase.GetAssetPath(skin) + "\"",
                "select \"" + AssetDatabase.GetAssetPath(layout) + "\"", "menu Squid/Editor", "menu Squid/Toolbox");
            return layout;
        }

        /// <summary>
        /// Drags a control type from the toolbox onto the canvas at the window point, and gives
        /// back the control it made.
        /// </summary>
        public Control Drop(int x, int y, string type)
        {
            List<Control> before = Tree(((SquidLayout)Selection.activeObject).Desktop);
            Run("event SquidToolbox mousedown @" + type, "event SquidToolbox mousedrag @" + type,
                "event SquidEditor dragperform " + x + " " + y, "event SquidToolbox mouseup @" + type);
            return Tree(((SquidLayout)Selection.activeObject).Desktop).Find(c => !before.Contains(c) && c.GetType().Name == type);
        }

        public Button Drop(int x, int y)
        {
            return (Button)Drop(x, y, "Button");
        }

        private static List<Control> Tree(Control root)
        {
            List<Control> all = new List<Control> { root };
            if (root is IControlContainer)
            {
                foreach (Control child in ((IControlContainer)root).Controls)
                {
                    all.AddRange(Tree(child));
                }
            }
            return all;
        }

        /// <summary>
        /// The calls a window drew on its last pass.
        /// </summary>
        public List<GuiCall> Drawn(string window)
        {
            foreach (EditorWindow open in EditorHost.Windows)
            {
                if (open.GetType().Name == window)
                {
                    return EditorHost.Record(open);
                }
            }
            return EditorHost.Record(EditorHost.Inspector);
        }
    }
}
