// The start's typed input (not Unity): each line presses a button, moves a slider, tilts, waits or lists the live views.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FlightPlayer
{
    public class Commands
    {
        readonly TextWriter output;
        List<string> shown = new List<string>();

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>Runs one typed line; false once the program should end.</summary>
        public bool Run(string line)
        {
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            output.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "wait": Step(Num(words[1])); return !Host.QuitRequested;
                    case "views": ListViews(); return true;
                    case "tilt": Host.Tilt(Num(words[1]), Num(words[2])); break;
                    case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
                    case "drag": Drag(Num(words[1]), Num(words[2]), Num(words[3]), Num(words[4])); break;
                    case "touch": Touch(words[1], words.Skip(2).ToArray()); break;
                    case "slide": Slide(words[1], Num(words[2])); break;
                    case "move": Move(words[1], Num(words[2]), Num(words[3])); break;
                    case "type": Field<InputField>(words[1]).text = string.Join(" ", words.Skip(2)); break;
                    case "press": Field<Button>(words[1]).OnPointerClick(null); break;
                    default: output.WriteLine("unknown command: " + words[0]); return true;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
            {
                output.WriteLine("cannot: " + e.Message);
            }
            Step(Host.FrameTime);
            return !Host.QuitRequested;
        }

        static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Advances the stand-in time, printing the views that open and close.</summary>
        public void Step(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f && !Host.QuitRequested; t += Host.FrameTime)
            {
                Host.Frame();
                var now = Views().Select(v => v.name).ToList();
                foreach (var gone in shown.Except(now)) output.WriteLine("view - " + gone);
                foreach (var come in now.Except(shown)) output.WriteLine("view + " + come);
                shown = now;
            }
        }

        /// <summary>The live views: root objects that carry a script of the game.</summary>
        public static IEnumerable<GameObject> Views() =>
            Host.Objects.Where(go => go != null && go.transform.parent == null && go.activeInHierarchy && Scripts(go).Any());

        static IEnumerable<MonoBehaviour> Scripts(GameObject go) =>
            go.GetComponents<MonoBehaviour>().Where(m => m.GetType().Assembly == Game.Assembly);

        void ListViews()
        {
            foreach (var view in Views())
            {
                output.WriteLine(view.name + " [" + string.Join(", ", Scripts(view).Select(m => m.GetType().Name)) + "]");
                foreach (var text in view.GetComponentsInChildren<Text>())
                    if (!string.IsNullOrEmpty(text.text)) output.WriteLine("  " + text.name + ": " + text.text.Replace("\n", " / "));
            }
        }

        /// <summary>Calls a handler on the newest live script that has it, as its button would (buttons wired in code may call private ones).</summary>
        void Touch(string handler, string[] args)
        {
            // Script.Handler names the script whose handler it is, where several live scripts have one.
            var type = handler.Contains('.') ? handler.Substring(0, handler.LastIndexOf('.')) : null;
            handler = handler.Substring(handler.LastIndexOf('.') + 1);
            var scripts = Host.Objects.Where(go => go != null && go.activeInHierarchy).SelectMany(Scripts).Reverse();
            foreach (var script in scripts)
            {
                if (type != null && script.GetType().Name != type) continue;
                var methods = script.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(m => m.Name == handler).ToList();
                var method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length);
                if (method == null && args.Length == 1 && (method = methods.FirstOrDefault(m => m.GetParameters().Length == 0)) != null)
                {
                    // The handler reads which button was pressed from the selected object, as a press selects it.
                    var pressed = Pick(script.transform.root, handler, args[0]);
                    if (pressed == null) { output.WriteLine("no button " + args[0] + " for " + handler); return; }
                    if (pressed.GetComponent<Button>() is Button b && !(b.IsActive() && b.IsInteractable())) { output.WriteLine("button " + args[0] + " is disabled"); return; }
                    EventSystem.current.SetSelectedGameObject(pressed.gameObject);
                    args = new string[0];
                }
                if (method == null) continue;
                var values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
                try { method.Invoke(script, values); }
                catch (TargetInvocationException e) { output.WriteLine("exception: " + e.InnerException); }
                return;
            }
            output.WriteLine("no live view has " + handler);
        }

        /// <summary>The button named so, or for a path (e.g. page_0/item_3) or a number only a button of the page shown:
        /// the one ending in that path, or named prefix + number whose prefix the handler names.</summary>
        static Transform Pick(Transform root, string handler, string name)
        {
            var all = root.GetComponentsInChildren<Transform>().Where(t => t.gameObject.activeInHierarchy).ToList();
            string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
            if (!name.Contains('/') && !name.All(char.IsDigit)) return all.FirstOrDefault(t => t.name == name);
            all = all.Where(t => t.gameObject.GetComponents<Button>().Length > 0 && Shown(t)).ToList();
            var exact = all.FirstOrDefault(t => t.name == name || Path(t).EndsWith("/" + name));
            if (exact != null || !name.All(char.IsDigit)) return exact;
            var numbered = all.Where(t => t.name.EndsWith(name) && t.name.Length > name.Length && !char.IsDigit(t.name[t.name.Length - name.Length - 1])).ToList();
            string Key(Transform t) => t.name.Substring(0, t.name.Length - name.Length).Replace("_", "").Replace("button", "", StringComparison.OrdinalIgnoreCase).ToLowerInvariant();
            return numbered.FirstOrDefault(t => Key(t).Length > 0 && handler.ToLowerInvariant().Contains(Key(t)));
        }

        /// <summary>On no page (page_N) that the scroll moved off the view: a page shows where its place in the layer cancels the layer's scroll.</summary>
        static bool Shown(Transform t) => t.parent == null || ((!Regex.IsMatch(t.name, @"^page_\d+$")
            || Mathf.Abs(t.localPosition.x + t.parent.localPosition.x) < ((RectTransform)t).rect.width / 2) && Shown(t.parent));

        static object Convert(string value, Type type) =>
            type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

        /// <summary>One finger down at (x, y) for a frame, then moved by (dx, dy).</summary>
        void Drag(float x, float y, float dx, float dy)
        {
            Host.Touch(x, y);
            Step(Host.FrameTime);
            Host.Touch(x + dx, y + dy, TouchPhase.Moved, 0, dx, dy);
        }

        /// <summary>Drags the control a live script holds in the named field by (dx, dy) screen units from where its view's camera sees it;
        /// each event goes to the control or its nearest parent that handles it, as Unity's input module does.</summary>
        void Move(string field, float dx, float dy)
        {
            var target = Field<Component>(field).gameObject;
            var camera = target.transform.root.GetComponentInChildren<Camera>();
            var at = camera != null ? (Vector2)camera.WorldToScreenPoint(target.transform.position) : (Vector2)target.transform.position;
            var data = new PointerEventData(EventSystem.current) { position = at, pressPosition = at };
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.beginDragHandler);
            (data.delta, data.position) = (new Vector2(dx, dy), at + new Vector2(dx, dy));
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dragHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.endDragHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
        }

        /// <summary>Moves the slider that a live script holds in the named field: a finger presses it (selecting it), sets the value, and lifts a frame later.</summary>
        void Slide(string field, float value)
        {
            var slider = Field<Slider>(field);
            var data = new PointerEventData(EventSystem.current);
            slider.OnPointerDown(data);
            slider.value = value;
            Host.Touch(0, 0);
            Step(Host.FrameTime);
            Host.Touch(0, 0, TouchPhase.Ended);
            slider.OnPointerUp(data);
        }

        /// <summary>The control of that type that the newest live script holds in the named field.</summary>
        static T Field<T>(string field) where T : class
        {
            foreach (var script in Host.Objects.Where(go => go != null && go.activeInHierarchy).SelectMany(Scripts).Reverse())
            {
                var f = script.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (f?.GetValue(script) is T control) return control;
            }
            throw new ArgumentException("no live " + typeof(T).Name + " " + field);
        }
    }
}
