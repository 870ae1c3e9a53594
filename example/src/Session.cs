/*
 * Runs a session from text commands. Run splits each line into words and dispatches on the first
 * word to menu items, selection, setting members, creating textures, building input events or
 * printing records and assets. Passes then gives the open windows and the inspector their Layout
 * and Repaint passes. Any event built for a target window runs between that window's two passes.
 * Mouse positions per view persist in mousePositions across commands, so an event's delta and an
 * unlocated click both start where the mouse last was. Any exception from a command is printed as
 * one "error:" line, and the session goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine;

namespace Squid.Example
{
    /// <summary>
    /// One editor session: runs typed commands the way the Unity editor would (menu items,
    /// selection, the default inspector, events to windows) and gives every open window and the
    /// inspector a Layout and a Repaint pass after each command.
    /// </summary>
    public class Session
    {
        private TextWriter output;
        /// <summary>
        /// Written by clicks that found their label and by every event command; a view with no
        /// entry reads as Vector2.zero.
        /// </summary>
        private Dictionary<ScriptableObject, Vector2> mousePositions = new Dictionary<ScriptableObject, Vector2>();

        /// <summary>
        /// Lookup is case-sensitive, so "MouseDown" is rejected as an unknown event.
        /// </summary>
        private static readonly Dictionary<string, EventType> EventTypes = new Dictionary<string, EventType>
        {
            { "mousedown", EventType.MouseDown }, { "mousedrag", EventType.MouseDrag },
            { "mouseup", EventType.MouseUp }, { "mousemove", EventType.MouseMove },
            { "keydown", EventType.KeyDown }, { "keyup", EventType.KeyUp },
            { "dragupdated", EventType.DragUpdated }, { "dragperform", EventType.DragPerform },
        };

        public Session(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>
        /// Runs one command line; a command that fails prints why, and the session goes on.
        /// </summary>
        public void Run(string line)
        {
            List<string> words = Split(line);
            // Blank lines and lines whose first word starts with '#' are skipped silently: no
            // echoed "> " line and no passes.
            if (words.Count == 0 || words[0].StartsWith("#"))
            {
                return;
            }

            output.WriteLine("> " + line.Trim());
            // These stay null for commands that target no window, and Passes then gives every view
            // only Layout and Repaint.
            ScriptableObject view = null;
            Event middle = null;
            try
            {
                switch (words[0])
                {
                    case "menu":
                        RunMenu(Arg(words, 1));
                        break;
                    case "select":
                        // Any word other than "none" must be an existing asset path; otherwise
                        // Asset throws and the selection is left unchanged.
                        Selection.activeObject = Arg(words, 1) == "none" ? null : Asset(Arg(words, 1));
                        break;
                    case "set":
                        SetMember(Asset(Arg(words, 1)), Arg(words, 2), Arg(words, 3));
                        break;
                    case "texture":
                        // Width comes from the third word and height from the fourth, so "texture
                        // Assets/t.png 64 32" stores a 64 by 32 texture at Assets/t.png.
                        AssetDatabase.CreateAsset(new Texture2D(int.Parse(Arg(words, 2)), int.Parse(Arg(words, 3)), TextureFormat.ARGB32, false), Arg(words, 1));
                        break;
                    case "event":
                        view = Window(Arg(words, 1));
                        middle = MakeEvent(view, words);
                        break;
                    case "click":
                        view = Window(Arg(words, 1));
                        // Only the MouseUp is built here; Passes calls EditorHost.Press with the
                        // label just before this event's pass.
                        middle = Input(view, EventType.MouseUp, Arg(words, 2));
                        break;
                    case "type":
                        view = Window(Arg(words, 1));
                        // Input moves the mouse only for MouseUp, so a typed value keeps the last
                        // mouse position; the text itself goes to EditorHost.Type in Passes.
                        middle = Input(view, EventType.KeyDown, Arg(words, 2));
                        break;
                    case "choose":
                        string why = EditorHost.Choose(Arg(words, 1));
                        if (why != null)
                        {
                            output.WriteLine(why);
                        }
                        break;
                    case "answer":
                        // Any word other than "yes" stores false.
                        EditorHost.DialogAnswer = Arg(words, 1) == "yes";
                        break;
                    case "show":
                        foreach (GuiCall call in EditorHost.Record(Window(Arg(words, 1))))
                        {
                            Rect r = call.Rect;
                            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} | {1} | {2} | {3} {4} {5} {6}", call.Kind, call.Label, call.Value, r.x, r.y, r.width, r.height));
                        }
                        break;
                    case "print":
                        UnityEngine.Object asset = Asset(Arg(words, 1));
                        // Only assets whose type has a public field named Xml can be printed; the
                        // field's value is written as it stands.
                        output.WriteLine(asset.GetType().GetField("Xml").GetValue(asset));
                        break;
                    default:
                        throw new ArgumentException("unknown command: " + words[0]);
                }
                // This is reached only when the command succeeded, so a failing command runs no
                // passes.
                Passes(view, middle, words);
            }
            catch (Exception e)
            {
                // Menu items and validators run through reflection, which wraps their exceptions;
                // unwrapping every level reports the innermost message.
                while (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                output.WriteLine("error: " + e.Message);
            }
        }

        /// <summary>
        /// Gives each open window, then the inspector, a Layout and a Repaint pass; the window named
        /// by the command goes first, so that the others show what its event did, and gets its
        /// event, with the typed or pressed input, between the two.
        /// </summary>
        private void Passes(ScriptableObject view, Event middle, List<string> words)
        {
            // Working on a copy lets passes open or close windows without disturbing this loop;
            // the check before Repaint reads the live list.
            List<ScriptableObject> views = new List<ScriptableObject>(EditorHost.Windows);
            if (EditorHost.Inspector != null)
            {
                views.Add(EditorHost.Inspector);
            }
            if (views.Remove(view))
            {
                views.Insert(0, view);
            }

            foreach (ScriptableObject each in views)
            {
                EditorHost.RunPass(each, Plain(each, EventType.Layout));
                if (each == view)
                {
                    // The press or typed text comes after the target's Layout pass and before its
                    // event pass.
                    if (words[0] == "click")
                    {
                        EditorHost.Press(view, words[2]);
                    }
                    else if (words[0] == "type")
                    {
                        EditorHost.Type(view, words[2], Arg(words, 3));
                    }
                    EditorHost.RunPass(each, middle);
                }
                // A view removed during this loop gets no Repaint: a closed window, or an
                // inspector replaced by a selection change.
                if (EditorHost.Windows.Contains(each as EditorWindow) || each == EditorHost.Inspector)
                {
                    EditorHost.RunPass(each, Plain(each, EventType.Repaint));
                }
            }
        }

        private Event Plain(ScriptableObject view, EventType type)
        {
            Event e = new Event();
            e.type = type;
            // Layout and Repaint carry the view's last known mouse position rather than the
            // origin.
            e.mousePosition = MousePosition(view);
            return e;
        }

        private Vector2 MousePosition(ScriptableObject view)
        {
            Vector2 position;
            return mousePositions.TryGetValue(view, out position) ? position : Vector2.zero;
        }

        /// <summary>
        /// The event of a click or a typed value: at the centre of the label's rect where it was
        /// drawn, else where the mouse last was.
        /// </summary>
        private Event Input(ScriptableObject view, EventType type, string label)
        {
            Event e = Plain(view, type);
            // The label is looked up in the view's last recorded pass, so a label not yet drawn
            // cannot be found.
            Vector2? centre = LabelCentre(view, label);
            // When no label matches, the click lands where the mouse last was and mousePositions
            // is left unchanged; unlike the "@" form of an event, this is not an error.
            if (centre.HasValue && type == EventType.MouseUp)
            {
                e.mousePosition = centre.Value;
                mousePositions[view] = e.mousePosition;
            }
            return e;
        }

        private Event MakeEvent(ScriptableObject view, List<string> words)
        {
            EventType type;
            if (!EventTypes.TryGetValue(Arg(words, 2), out type))
            {
                throw new ArgumentException("unknown event: " + words[2]);
            }

            Event e = Plain(view, type);
            // next is the index of the word that may hold "ctrl", after an optional "@LABEL", an
            // "x y" pair or a key name.
            int next = 3;
            if (words.Count > 3 && words[3].StartsWith("@"))
            {
                Vector2? centre = LabelCentre(view, words[3].Substring(1));
                if (!centre.HasValue)
                {
                    throw new ArgumentException("no call labelled " + words[3].Substring(1));
                }
                e.mousePosition = centre.Value;
                next = 4;
            }
            else if (words.Count > 4 && char.IsDigit(words[3][0]))
            {
                e.mousePosition = new Vector2(float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture));
                next = 5;
            }
            else if (words.Count > 3 && words[3] != "ctrl")
            {
                // A KeyCode name is matched case-insensitively; a name that matches nothing
                // throws, and the command fails.
                e.keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), words[3], true);
                next = 4;
            }

            if (words.Count > next && words[next] == "ctrl")
            {
                e.modifiers = EventModifiers.Control;
            }
            // With a last position of (10, 20) and a new one of (15, 26), delta is (5, 6); the new
            // position is then stored for the next event.
            e.delta = e.mousePosition - MousePosition(view);
            mousePositions[view] = e.mousePosition;
            return e;
        }

        /// <summary>
        /// The centre of the N-th call bearing the label ("LABEL#N") on the view's last pass.
        /// </summary>
        private static Vector2? LabelCentre(ScriptableObject view, string label)
        {
            // "OK#2" picks the second call labelled OK, and a plain label picks the first. With
            // "#0" the count goes below zero and never returns to zero, so nothing is found.
            Match match = Regex.Match(label, "^(.*)#(\\d+)$");
            int wanted = match.Success ? int.Parse(match.Groups[2].Value) : 1;
            string name = match.Success ? match.Groups[1].Value : label;
            foreach (GuiCall call in EditorHost.Record(view))
            {
                if (call.Label == name && --wanted == 0)
                {
                    // A rect at (10, 20) of size 100 by 30 gives the centre (60, 35).
                    return new Vector2(call.Rect.x + call.Rect.width / 2, call.Rect.y + call.Rect.height / 2);
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the editor extension's menu item at the path, its shortcut left out; a validator
        /// that says no disables it.
        /// </summary>
        private void RunMenu(string path)
        {
            MethodInfo action = null, validator = null;
            foreach (Type type in typeof(Squid.Editor.SquidEditor).Assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    foreach (MenuItem item in method.GetCustomAttributes(typeof(MenuItem), false))
                    {
                        // A trailing space and a word starting with %, # or & are stripped, as are
                        // a trailing space and an underscore, so "Tools/Open %g" compares equal to
                        // "Tools/Open".
                        if (Regex.Replace(item.menuItem, " [%#&_][^ ]*$", "") == path)
                        {
                            // When several methods match, the last one found wins for each role.
                            if (item.validate)
                            {
                                validator = method;
                            }
                            else
                            {
                                action = method;
                            }
                        }
                    }
                }
            }

            if (action == null)
            {
                throw new ArgumentException("no menu item " + path);
            }
            // The validator runs first; when it returns false, the action is never invoked.
            if (validator != null && !(bool)validator.Invoke(null, null))
            {
                output.WriteLine("disabled");
                return;
            }
            action.Invoke(null, null);
        }

        /// <summary>
        /// The default inspector's part: sets a public field or property to an asset or a value.
        /// </summary>
        private static void SetMember(UnityEngine.Object target, string name, string value)
        {
            FieldInfo field = target.GetType().GetField(name);
            PropertyInfo property = target.GetType().GetProperty(name);
            // When a field and a property share the name, the field is used.
            Type type = field != null ? field.FieldType : property != null ? property.PropertyType : null;
            if (type == null)
            {
                throw new ArgumentException("no member " + name);
            }

            // Members of UnityEngine.Object types take an asset path or "none". Other members
            // convert the text with the invariant culture, so "0.5" becomes 0.5 for a float
            // member.
            object converted = typeof(UnityEngine.Object).IsAssignableFrom(type)
                ? (value == "none" ? null : Asset(value))
                : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (field != null)
            {
                field.SetValue(target, converted);
            }
            else
            {
                property.SetValue(target, converted, null);
            }
        }

        private static UnityEngine.Object Asset(string path)
        {
            // The path is matched exactly, with no folding of repeated '/' as CreateAsset does.
            UnityEngine.Object asset = AssetDatabase.LoadAssetAtPath(path, typeof(UnityEngine.Object));
            if (asset == null)
            {
                throw new ArgumentException("no asset at " + path);
            }
            return asset;
        }

        /// <summary>
        /// An open window by its type name, or the inspector.
        /// </summary>
        private static ScriptableObject Window(string name)
        {
            // "Inspector" means the inspector only while one exists; otherwise it is matched
            // against window type names like any other word.
            if (name == "Inspector" && EditorHost.Inspector != null)
            {
                return EditorHost.Inspector;
            }
            // The first open window whose type's simple name matches is returned.
            foreach (EditorWindow window in EditorHost.Windows)
            {
                if (window.GetType().Name == name)
                {
                    return window;
                }
            }
            throw new ArgumentException("no open window " + name);
        }

        private static string Arg(List<string> words, int index)
        {
            if (index >= words.Count)
            {
                // Words count from 0, with the command at 0, so "set a b" reports "set: missing
                // argument 3".
                throw new ArgumentException(words[0] + ": missing argument " + index);
            }
            return words[index];
        }

        /// <summary>
        /// Splits a line into words; double quotes keep spaces inside one word.
        /// </summary>
        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            // say "big world" x gives three words: say, big world and x. Empty quotes give an
            // empty word. An unclosed quote stays part of a plain word.
            foreach (Match match in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
            {
                words.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
            }
            return words;
        }
    }
}
