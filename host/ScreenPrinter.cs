/*
 * Turns the live object hierarchy into text and lists what can be clicked. Print writes an
 * orientation header and renders each active root through Render, which prunes hidden or blank
 * objects and hands any children carrying CellScript to Grid. Write then formats the tree, and the
 * records taken from EngineHost are appended with repeats grouped. Hidden and IsClickable serve
 * both printing and the public Clickables, so what is printed and what can be clicked agree.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CrosswordHost
{
    /// <summary>
    /// `screen`: the active UI as indented text (objects with nothing to show are left out, their
    /// children kept), the crossword grid as rows, then what happened since the last screen.
    /// </summary>
    public static class ScreenPrinter
    {
        /// <summary>
        /// One printed line plus its children; Render builds the tree and Write prints it.
        /// </summary>
        sealed class Node
        {
            public string Name;
            public string Detail = "";
            /// <summary>
            /// True when the only thing shown is text, which lets a clickable parent absorb this
            /// node.
            /// </summary>
            public bool TextOnly;
            /// <summary>
            /// Marks the grid node, whose children are preformatted rows that Write must never
            /// join.
            /// </summary>
            public bool Rows;
            public List<Node> Children = new List<Node>();
            public string Line => Detail == "" ? Name : Name + " " + Detail;
        }

        public static string Print()
        {
            var sb = new StringBuilder();
            string shown = Orientation(Screen.orientation);
            string device = Orientation(EngineHost.DeviceOrientation);
            // The device orientation appears only when it differs, e.g. "=== screen (portrait,
            // device landscape) ===".
            sb.Append("=== screen (").Append(shown).Append(shown == device ? "" : ", device " + device).AppendLine(") ===");
            foreach (GameObject root in EngineHost.AllObjects.Where(g => g.transform.parent == null && g.activeInHierarchy))
            {
                foreach (Node node in Render(root))
                {
                    Write(sb, node, 0);
                }
            }
            // Records are shortened before grouping, so the keys compare the short forms.
            List<string> records = EngineHost.TakeRecords().Select(Short).ToList();
            if (records.Count > 0)
            {
                sb.AppendLine("--- since last screen ---");
            }
            // n is set inside the body before i advances by it. Two identical records print once
            // with "(x2)". "android C.m(1)" then "android C.m(2)" share the key "android C.m", so
            // only the first prints, followed by "(+1 like it)".
            for (int i = 0, n; i < records.Count; i += n)
            {
                string key = Key(records[i]);
                n = 1;
                while (i + n < records.Count && Key(records[i + n]) == key)
                {
                    n++;
                }
                bool same = records.Skip(i).Take(n).All(r => r == records[i]);
                sb.Append("  ").Append(records[i]).AppendLine(n == 1 ? "" : same ? " (x" + n + ")" : " (+" + (n - 1) + " like it)");
            }
            return sb.ToString();
        }

        static string Orientation(ScreenOrientation orientation)
        {
            // Every orientation other than the two portrait values is reported as landscape.
            return orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown ? "portrait" : "landscape";
        }

        /// <summary>Device calls as Class.method(args), the current activity as "activity".</summary>
        static string Short(string record)
        {
            int paren = record.IndexOf('(');
            if (!record.StartsWith("android ") || paren < 0)
            {
                return record;
            }
            // 8 is the length of "android ". From "android a.b.C.m(x)" the call is "a.b.C.m", the
            // second-last dot leaves "C.m", and the result is "android C.m(x)". With one dot or
            // none the call is kept whole.
            string call = record.Substring(8, paren - 8);
            int method = call.LastIndexOf('.');
            int type = method > 0 ? call.LastIndexOf('.', method - 1) : -1;
            return "android " + call.Substring(type + 1) + record.Substring(paren).Replace("com.unity3d.player.UnityPlayer.currentActivity", "activity");
        }

        /// <summary>Records merged when consecutive: the same text, or the same device call.</summary>
        static string Key(string record)
        {
            // Other records key on their full text, so only identical ones merge.
            return record.StartsWith("android ") && record.Contains('(') ? record.Substring(0, record.IndexOf('(')) : record;
        }

        /// <summary>Active, clickable objects in screen order (hierarchy order), hidden canvas groups left out.</summary>
        public static IEnumerable<GameObject> Clickables()
        {
            return EngineHost.AllObjects.Where(g => g.activeInHierarchy && IsClickable(g) && !Hidden(g));
        }

        /// <summary>The name a person types: an instantiated copy's "(Clone)" left off.</summary>
        public static string NameOf(GameObject go)
        {
            // Seven is the length of "(Clone)", so "Key(Clone)" and "Key (Clone)" both become
            // "Key".
            return go.name.EndsWith("(Clone)") ? go.name.Substring(0, go.name.Length - 7).TrimEnd() : go.name;
        }

        static bool IsClickable(GameObject go)
        {
            // A handler counts unless it is a disabled Behaviour; handlers that are not Behaviours
            // always count.
            return go.GetComponents<IPointerClickHandler>().Any(h => !(h is Behaviour b) || b.enabled);
        }

        static bool Hidden(GameObject go)
        {
            // Any enabled CanvasGroup at alpha 0 or below, on the object or on any ancestor, hides
            // it.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && group.alpha <= 0f)
                {
                    return true;
                }
            }
            return false;
        }

        static void Write(StringBuilder sb, Node node, int depth)
        {
            sb.Append(' ', depth * 2).AppendLine(node.Line);
            var children = node.Children;
            // Four or more short leaves (no children, each line at most 30 chars) are packed onto
            // shared lines joined by " | " and wrapped before 100 chars. Grid rows are exempt so
            // their columns stay aligned.
            bool joinLeaves = !node.Rows && children.Count >= 4 && children.All(c => c.Children.Count == 0 && c.Line.Length <= 30);
            if (!joinLeaves)
            {
                foreach (Node child in children)
                {
                    Write(sb, child, depth + 1);
                }
                return;
            }
            var line = new StringBuilder();
            foreach (Node child in children)
            {
                if (line.Length > 0 && line.Length + child.Line.Length > 100)
                {
                    sb.Append(' ', depth * 2 + 2).AppendLine(line.ToString());
                    line.Clear();
                }
                line.Append(line.Length > 0 ? " | " : "").Append(child.Line);
            }
            sb.Append(' ', depth * 2 + 2).AppendLine(line.ToString());
        }

        static List<Node> Render(GameObject go)
        {
            var result = new List<Node>();
            // A hidden object drops its whole subtree, not just itself.
            if (Hidden(go))
            {
                return result;
            }
            var node = new Node { Name = NameOf(go) };
            Describe(go, node);
            var active = new List<GameObject>();
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                // activeSelf suffices because Render only descends from active roots through
                // active children, so inactive children and their subtrees are skipped.
                if (child.activeSelf)
                {
                    active.Add(child);
                }
            }
            // All cell children collapse into one grid node placed before the other children,
            // which are then rendered normally.
            if (active.Any(c => c.GetComponent<CellScript>() != null))
            {
                node.Children.Add(Grid(go));
                active.RemoveAll(c => c.GetComponent<CellScript>() != null);
            }
            foreach (GameObject child in active)
            {
                node.Children.AddRange(Render(child));
            }
            if (IsClickable(go))
            {
                // Text-only leaf labels fold into a clickable's line. For example, BackButton with
                // a Text child "Back" prints as BackButton [Button] "Back".
                foreach (Node label in node.Children.Where(c => c.TextOnly && c.Children.Count == 0).ToList())
                {
                    node.Detail += " " + label.Detail;
                    node.Children.Remove(label);
                }
                node.TextOnly = false;
            }
            // Counts components from any assembly other than the one defining MonoBehaviour, so a
            // game script keeps an otherwise blank object that has even one child.
            bool script = go.GetComponents<MonoBehaviour>().Any(m => m.GetType().Assembly != typeof(MonoBehaviour).Assembly);
            if (node.Detail != "" || node.Children.Count >= 2 || (script && node.Children.Count > 0))
            {
                result.Add(node);
            }
            else
            {
                result.AddRange(node.Children);
            }
            return result;
        }

        static void Describe(GameObject go, Node node)
        {
            var parts = new List<string>();
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null && toggle.enabled)
            {
                // A toggle is shown as a checkbox instead of a button even when clickable, with "
                // (off)" when it is not interactable.
                parts.Add((toggle.isOn ? "[x]" : "[ ]") + (toggle.interactable ? "" : " (off)"));
            }
            else if (IsClickable(go))
            {
                var selectable = go.GetComponent<Selectable>();
                parts.Add(selectable != null && !selectable.interactable ? "[Button off]" : "[Button]");
            }
            var slider = go.GetComponent<Slider>();
            if (slider != null && slider.enabled)
            {
                // The format gives up to two decimals with a dot, so 0.5 prints as 0.5 and 1 as 1.
                parts.Add("[slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            }
            var text = go.GetComponent<Text>();
            bool hasText = text != null && text.enabled && text.text != "";
            if (hasText)
            {
                // Newlines are escaped so a label never breaks the indented layout.
                parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
            }
            var image = go.GetComponent<Image>();
            // overrideSprite is the sprite the Image draws, and unnamed sprites are skipped.
            if (image != null && image.enabled && image.overrideSprite != null && !string.IsNullOrEmpty(image.overrideSprite.name))
            {
                parts.Add("<" + image.overrideSprite.name + ">");
            }
            var animator = go.GetComponent<Animator>();
            if (animator != null && animator.enabled && animator.stateDescription != "")
            {
                parts.Add("{" + animator.stateDescription + "}");
            }
            node.Detail = string.Join(" ", parts);
            // TextOnly needs the text to be the sole part, so a labelled button or image is never
            // folded into its parent.
            node.TextOnly = hasText && parts.Count == 1;
        }

        /// <summary>
        /// The crossword cells as rows: clue number, cursor '>', letter ('_' empty), then '*' selected
        /// word, '+' filled, '=' solved; '##' a block. Each cell is clicked by its name Cell_x_y.
        /// </summary>
        static Node Grid(GameObject parent)
        {
            var cells = new Dictionary<(int, int), CellScript>();
            int cols = 0;
            int rows = 0;
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                var cell = parent.transform.GetChild(i).GetComponent<CellScript>();
                if (cell == null)
                {
                    continue;
                }
                // Size comes from the largest coordinates over every cell child, inactive ones
                // included, but only active cells are stored. The loops below read coordinates
                // from 1 upward.
                cols = Mathf.Max(cols, cell.coordinates.col);
                rows = Mathf.Max(rows, cell.coordinates.row);
                if (cell.gameObject.activeSelf)
                {
                    cells[(cell.coordinates.col, cell.coordinates.row)] = cell;
                }
            }
            var node = new Node { Name = "cells", Detail = "(click Cell_x_y; x column, y row)", Rows = true };
            // Header and rows both start with a 3-char gutter and give each column 6 chars: the
            // header adds "   " plus the number padded to 3, and each cell is padded to 6.
            var header = new StringBuilder("   ");
            for (int x = 1; x <= cols; x++)
            {
                header.Append("   ").Append(x.ToString().PadRight(3));
            }
            node.Children.Add(new Node { Name = header.ToString().TrimEnd() });
            for (int y = 1; y <= rows; y++)
            {
                var line = new StringBuilder(y.ToString().PadLeft(2)).Append(' ');
                for (int x = 1; x <= cols; x++)
                {
                    // Positions without an active cell print as " ##   ", the same 6 chars.
                    line.Append(cells.TryGetValue((x, y), out CellScript cell) ? Cell(cell) : " ##   ");
                }
                node.Children.Add(new Node { Name = line.ToString().TrimEnd() });
            }
            return node;
        }

        static string Cell(CellScript cell)
        {
            string number = cell.UpperText != null ? cell.UpperText.text : "";
            bool cursor = cell.cellSelectedImage != null && cell.cellSelectedImage.enabled && cell.cellSelectedImage.gameObject.activeInHierarchy;
            string letter = cell.InputText != null && cell.InputText.text != "" ? cell.InputText.text : "_";
            string mark = " ";
            GridInteraction grid = GridInteraction.Instance;
            Sprite sprite = cell.cellImage != null ? cell.cellImage.sprite : null;
            if (grid != null && sprite != null)
            {
                // Sprites are compared by reference in the priority selected, complete, green.
                // Without a GridInteraction instance every mark stays blank.
                mark = sprite == grid.wordSelectedSprite ? "*" : sprite == grid.wordCompleteSprite ? "+" : sprite == grid.greenSprite ? "=" : " ";
            }
            // Clue 12 with the cursor on, letter A and a selected word gives "12>A* ". An empty
            // cell with no number gives "   _  ".
            return (number.PadLeft(2) + (cursor ? ">" : " ") + letter + mark).PadRight(6);
        }
    }
}
