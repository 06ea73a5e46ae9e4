// The host program and its user, as a console: builds what the lab framework would, then runs one
// command a line (see README.md) and prints what happened.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using LitJson;
using RalvoRo.LabFramework;
using ASEVLabChemistryContainer;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using UnityEngine;
using UnityEngine.EventSystems;
using VLabGeneralAbility;
using VLabInteractiveAbility;
using VLabInteractiveAbility.ActorSystem;

namespace LabHost
{
    /// <summary>
    /// Holds the scene registry, settings and drags in progress, which every command shares; an
    /// object named in a command must have been made by an earlier object command.
    /// </summary>
    public class Host
    {
        private readonly TextWriter _out;
        /// <summary>
        /// Registry of the objects made by the object command, keyed by name; Find looks names up
        /// here, and it is also the IVLabSceneMgr the container hands out.
        /// </summary>
        private readonly VLabSceneMgr _scene = new VLabSceneMgr();
        private readonly GlobalSetting _settings = new GlobalSetting();
        /// <summary>
        /// Pointer data of each drag in progress, by object name: drag begin adds it, drag to
        /// updates it, and any other drag step ends it and removes it.
        /// </summary>
        private readonly Dictionary<string, PointerEventData> _drags = new Dictionary<string, PointerEventData>();

        public Host(TextWriter output)
        {
            _out = output;
            // The container is built only after all registrations, including those RegisterMarked
            // finds in the interaction assembly, and is stored in DependencyInjection.Container
            // for later lookups.
            var builder = new ContainerBuilder();
            builder.RegisterInstance(_scene).As<IVLabSceneMgr>();
            builder.RegisterInstance(_settings).As<IGlobalSetting>();
            builder.RegisterInstance(new VLabCommon { RootTransform = new GameObject("Root").transform }).AsImplementedInterfaces();
            builder.RegisterInstance(Singleton<LabCameraMgr>.Instance);
            // Registered as a single instance under the key PourView, so each slider command sets
            // pourProcess on the same view.
            builder.RegisterType<PourView>().Keyed<IPourView>("PourView").SingleInstance();
            _settings.SetValue("SuoFangBiLi", 1f);
            DependencyInjection.RegisterMarked(builder, typeof(InteractAbilitySystem).Assembly);
            DependencyInjection.Container = builder.Build();

            // The camera is tagged MainCamera so that Camera.main, which Screen uses to place the
            // pointer, finds it.
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 1, -10);
            Singleton<LabCameraMgr>.Instance.SetCamera(LabCameraType.MAIN_CAMERA, camera.GetComponent<Camera>());
            // Touches InteractAbilitySystem.Instance once, after the container and the camera are
            // in place; the value is not kept.
            var ignored = InteractAbilitySystem.Instance;
        }

        public void Execute(string line)
        {
            // Only text after a space and # counts as a trailing comment, so a # inside a word, as
            // in a#b, stays part of it; a line whose first non-blank character is # is skipped
            // whole.
            var hash = line.IndexOf(" #", StringComparison.Ordinal);
            if (line.TrimStart().StartsWith("#")) return;
            if (hash >= 0) line = line.Substring(0, hash);
            // A null separator array splits on any whitespace, and empty entries are dropped, so a
            // run of spaces or tabs counts as one gap.
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            // An exception from a command, such as one from a missing word or an unknown object,
            // is printed as one error line, and the next line still runs.
            try
            {
                Run(words, line);
            }
            catch (Exception ex)
            {
                _out.WriteLine($"error: {words[0]}: {ex.GetType().Name}: {ex.Message}");
            }
        }

        /// <summary>
        /// Dispatches on the first word; line keeps the text without its comment, which attr and
        /// event need for a value that contains spaces.
        /// </summary>
        private void Run(string[] w, string line)
        {
            switch (w[0])
            {
                case "object": MakeObject(w); break;
                case "ability":
                    _out.WriteLine($"ability {w[1]} {w[2]}: {InteractAbilitySystem.Instance.AddInteractAbility(Find(w[1]), w[2])}");
                    break;
                case "attr":
                    // Rest skips the command, object and attribute words, so a JSON value such as
                    // {"a": 1} keeps its inner space.
                    _out.WriteLine($"attr {w[1]} {w[2]}: {InteractAbilitySystem.Instance.SetInteractAttrbute(Find(w[1]), w[2], Value(Rest(line, 3)))}");
                    break;
                case "collider":
                    _out.WriteLine($"collider {w[1]} {w[2]}: {InteractAbilitySystem.Instance.AddInteractCollider(Find(w[1]), w[2], w.Length > 3 ? w[3] : "")}");
                    break;
                case "component": AddComponent(w); break;
                case "drag": Drag(w); break;
                case "event":
                    // Without a fourth word the event carries null.
                    Actor(w[1]).EmitEvent(w[2], w.Length > 3 ? Value(Rest(line, 3)) : null);
                    _out.WriteLine($"event {w[1]} {w[2]}");
                    break;
                case "listen":
                    var name = w[1];
                    var evt = w[2];
                    // name and evt are captured as locals, so the handler prints them each time
                    // the actor emits the event.
                    Actor(name).RegisterEvent(evt, p => _out.WriteLine($"{name} emits {evt} {Text(p)}"));
                    break;
                case "drug": Drug(w); break;
                case "open":
                    // Only the exact word true opens; any other word closes.
                    Find(w[1]).GetComponent<Container>().SetOpenStatus(w[2] == "true");
                    _out.WriteLine($"open {w[1]} {w[2]}");
                    break;
                case "move": Move(w); break;
                case "press": Pointer(w[1], ExecuteEvents.pointerDownHandler); break;
                case "release": Pointer(w[1], ExecuteEvents.pointerUpHandler); break;
                case "key":
                    // A word that parses as a KeyCode goes to Input.SetKey, and any other word
                    // goes to SRPerformanceFacade.KeyClick; in both cases down presses and any
                    // other word releases.
                    if (Enum.TryParse<KeyCode>(w[1], out var code)) Input.SetKey(code, w[2] == "down");
                    else SRPerformanceFacade.KeyClick(w[1], w[2] == "down");
                    _out.WriteLine($"key {w[1]} {w[2]}");
                    break;
                case "call": Call(w); break;
                case "platform":
                    Application.platform = Enum.Parse<RuntimePlatform>(w[1]);
                    _out.WriteLine($"platform {w[1]}");
                    break;
                case "mic":
                    Microphone.SetVolume(Num(w[1]));
                    _out.WriteLine($"mic {w[1]}");
                    break;
                case "setting":
                    _settings.SetValue(w[1], Num(w[2]));
                    _out.WriteLine($"setting {w[1]} {w[2]}");
                    break;
                case "slider":
                    // The container returns the single PourView registered in the constructor.
                    DependencyInjection.Container.ResolveKeyed<IPourView>("PourView").pourProcess = Num(w[1]);
                    _out.WriteLine($"slider {w[1]}");
                    break;
                case "wait": EngineLoop.Run(Num(w[1])); break;
                case "show": Show(w[1]); break;
                default: _out.WriteLine($"unknown command: {w[0]}"); break;
            }
        }

        /// <summary>
        /// Options are read left to right: at X Y Z sets the position, size X Y Z sets the box
        /// size, under NAME sets the parent, and any other word is skipped. Parenting keeps local
        /// values, so at 1 0 0 under table puts the object at local 1,0,0 relative to table, while
        /// under table at 1 0 0 puts it at world point 1,0,0.
        /// </summary>
        private void MakeObject(string[] w)
        {
            var go = new GameObject(w[1]);
            var box = go.AddComponent<BoxCollider>();
            for (int i = 2; i < w.Length; i++)
            {
                if (w[i] == "at") { go.transform.position = Vec(w, i + 1); i += 3; }
                else if (w[i] == "size") { box.size = Vec(w, i + 1); i += 3; }
                else if (w[i] == "under") { go.transform.SetParent(Find(w[i + 1]).transform, false); i += 1; }
            }
            // A grabbable lab item carries a move component; a part made under another has none.
            if (go.transform.parent == null) go.AddComponent<SRMovePerformance>();
            // The name becomes the lookup key for every later command that names this object.
            _scene.Register(w[1], go);
            _out.WriteLine($"object {w[1]} at {go.transform.position}");
        }

        /// <summary>
        /// Takes component NAME TYPE followed by member=value pairs. TYPE must derive from
        /// Component, and each pair sets a public or non-public field, or else a property of that
        /// name.
        /// </summary>
        private void AddComponent(string[] w)
        {
            var type = TypeByName(w[2]);
            var comp = Find(w[1]).AddComponent(type);
            for (int i = 3; i < w.Length; i++)
            {
                // The text is split at the first = only, so a value may itself contain =; a pair
                // without =, or naming no member, throws and is reported as an error.
                var kv = w[i].Split('=', 2);
                var member = (MemberInfo)type.GetField(kv[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    ?? type.GetProperty(kv[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                var memberType = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                // Value types the text and Convert fits it to the member, e.g. x=3 becomes double
                // 3 and then float 3 for a float field.
                var val = Convert(Value(kv[1]), memberType);
                if (member is FieldInfo fi) fi.SetValue(comp, val); else ((PropertyInfo)member).SetValue(comp, val);
            }
            _out.WriteLine($"component {w[1]} {type.Name}");
        }

        // Pointer drag through EventSystems; "to X Y Z" puts the mouse over that world point.
        private void Drag(string[] w)
        {
            var go = Find(w[1]);
            // begin must come first: to and end read the pointer data that begin stored, and a
            // name without any throws.
            if (w[2] == "begin")
            {
                // The pointer starts at the object's screen position through the main camera, and
                // the mouse is moved there too.
                var data = new PointerEventData(null) { position = Screen(go.transform.position) };
                _drags[w[1]] = data;
                Input.SetMousePosition(data.position);
                ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
            }
            else if (w[2] == "to")
            {
                var data = _drags[w[1]];
                var pos = Screen(Vec(w, 3));
                // delta is the screen move since the last step, and the Vector2 cast drops z; e.g.
                // going from (100,200) to (130,180) gives (30,-20).
                data.delta = (Vector2)pos - data.position;
                data.position = pos;
                Input.SetMousePosition(pos);
                ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
            }
            else
            {
                // Any third word other than begin or to ends the drag.
                ExecuteEvents.Execute(go, _drags[w[1]], ExecuteEvents.endDragHandler);
                _drags.Remove(w[1]);
            }
            _out.WriteLine($"drag {w[1]} {w[2]}: at {go.transform.position}");
        }

        // A reagent into the object's chemistry container (made on first use).
        private void Drug(string[] w)
        {
            var go = Find(w[1]);
            var chem = go.GetComponent<ChemistryContainerComponent>() ?? go.AddComponent<ChemistryContainerComponent>();
            // solid gives kind 1, liquid gives 2, and any other word gives 3.
            var kind = w[4] == "solid" ? 1 : w[4] == "liquid" ? 2 : 3;
            // Every reagent goes in through the Mouth port; w[2] is parsed as an integer and w[3]
            // as a float.
            _out.WriteLine($"drug {w[1]} {w[2]} {w[3]} {w[4]}: {chem.AddDrug("Mouth", int.Parse(w[2]), Num(w[3]), kind)}");
        }

        // The input device: grab, carry to, release.
        private void Move(string[] w)
        {
            var go = Find(w[1]);
            var mover = (SRMovePerformance)SRPerformanceFacade.GetPerformance<ISRMoveComponent>(go);
            // begin grabs with the controller name mastercontrol0, to carries the object to a
            // world point, and any other word releases it.
            if (w[2] == "begin") mover.BeginMove("mastercontrol0");
            else if (w[2] == "to") mover.MoveTo(Vec(w, 3));
            else mover.EndMove();
            _out.WriteLine($"move {w[1]} {w[2]}: at {go.transform.position}");
        }

        private void Pointer<T>(string name, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
        {
            var go = Find(name);
            // The raycast result names the object itself as the hit, at its screen position.
            var data = new PointerEventData(null) { position = Screen(go.transform.position), pointerCurrentRaycast = new RaycastResult { gameObject = go } };
            // ExecuteHierarchy sends the event to the first object, from go upward, that handles
            // it, so a press on a child part can reach its parent.
            ExecuteEvents.ExecuteHierarchy(go, data, handler);
            // press is printed only for the down handler, and release for any other handler.
            _out.WriteLine($"{(handler == (object)ExecuteEvents.pointerDownHandler ? "press" : "release")} {name}");
        }

        // What a host script calls: a public method of the object's component TYPE, or a static one.
        private void Call(string[] w)
        {
            // The last dot splits Type.Method, so a type name with dots works; e.g. A.B.C.Run
            // looks up type A.B.C and method Run.
            var dot = w[2].LastIndexOf('.');
            var type = TypeByName(w[2].Substring(0, dot), w[1] != "-");
            // NAME = -: a static method, or one of the type's static Instance (a singleton).
            object target = w[1] == "-" ? type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) : Find(w[1]).GetComponent(type);
            var args = w.Skip(3).ToArray();
            // Candidates have the right name and at least as many parameters as arguments, with
            // every extra parameter optional; e.g. Run(int a, float b = 1) matches one or two
            // arguments.
            var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == w[2].Substring(dot + 1) && m.GetParameters().Length >= args.Length
                    && m.GetParameters().Skip(args.Length).All(p => p.IsOptional)).ToList();
            MethodInfo method = null;
            object[] values = null;
            // The first overload whose parameters take the arguments.
            foreach (var m in methods)
            {
                try
                {
                    // Missing trailing arguments take the parameters' default values.
                    values = m.GetParameters().Select((p, i) => i < args.Length ? Convert(Value(args[i]), p.ParameterType) : p.DefaultValue).ToArray();
                    method = m;
                    break;
                }
                catch (Exception) when (m != methods.Last()) { }
            }
            if (method == null) throw new InvalidOperationException($"no method {w[2]}");
            var result = method.Invoke(target, values);
            // A void method prints no result.
            _out.WriteLine($"call {w[1]} {w[2]}{(method.ReturnType == typeof(void) ? "" : ": " + Text(result))}");
        }

        /// <summary>
        /// Prints the transform, then the actor's tags, its states not marked removed and its
        /// attributes, read from private fields, then the reagents when a chemistry container is
        /// present.
        /// </summary>
        private void Show(string name)
        {
            var go = Find(name);
            var t = go.transform;
            _out.WriteLine($"{name}: position {t.position} rotation {t.eulerAngles} parent {(t.parent ? t.parent.name : "-")}");
            var actorCom = go.GetComponent<ActorComponent>();
            // Unity's bool conversion of a Component is false when the component is missing or
            // destroyed.
            if (actorCom && actorCom.actor != null)
            {
                var actor = actorCom.actor;
                var tags = (IEnumerable<string>)Field(actor, "_tags");
                var states = ((IEnumerable<IState>)Field(actor, "_states")).Concat((IEnumerable<IState>)Field(actor, "_addStates")).Where(s => !s.IsRemoved());
                var attrs = (IDictionary<string, object>)Field(actor, "_attibutes");
                _out.WriteLine($"  tags: {string.Join(", ", tags)}");
                // A state's id is shown in brackets only when it is not 0.
                _out.WriteLine($"  states: {string.Join(", ", states.Select(s => s.GetType().Name + (s.id != 0 ? "(" + s.id + ")" : "")))}");
                _out.WriteLine($"  attributes: {string.Join(", ", attrs.Select(kv => kv.Key + "=" + Text(kv.Value)))}");
            }
            var chem = go.GetComponent<ChemistryContainerComponent>();
            if (chem)
            {
                // Mass and volume are printed with at most three decimals.
                _out.WriteLine($"  reagents: {string.Join(", ", chem.GetArtifacts().Select(a => $"{a.DrugId} {a.PhyType} mass {a.Mass:0.###} volume {a.Volume:0.###}"))}");
            }
        }

        private static object Field(object obj, string name)
        {
            return obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        /// <summary>
        /// Every command that names an object no object command made ends here with an error line.
        /// </summary>
        private GameObject Find(string name)
        {
            var go = _scene.GetObjectByGuid(name);
            if (go == null) throw new ArgumentException($"no object {name}");
            return go;
        }

        private IActor Actor(string name)
        {
            var actor = InteractAbilitySystem.GetActor(Find(name));
            if (actor == null) throw new ArgumentException($"{name} has no actor");
            return actor;
        }

        /// <summary>
        /// Converts a world point to screen pixels through the camera tagged MainCamera in the
        /// constructor.
        /// </summary>
        private static Vector3 Screen(Vector3 world)
        {
            return Camera.main.WorldToScreenPoint(world);
        }

        /// <summary>
        /// Returns the first match across the loaded assemblies by short or full name, so a short
        /// name shared by two types picks whichever is met first. With component true, only
        /// Component subclasses count.
        /// </summary>
        private static Type TypeByName(string name, bool component = true)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in asm.GetTypes())
                {
                    if ((type.Name == name || type.FullName == name) && (!component || typeof(Component).IsAssignableFrom(type))) return type;
                }
            }
            throw new ArgumentException($"no type {name}");
        }

        /// <summary>
        /// Drops the first skip words and returns the rest with its inner spacing kept; e.g.
        /// Rest("attr cup pos 1,2,3", 3) gives "1,2,3".
        /// </summary>
        private static string Rest(string line, int skip)
        {
            var s = line.TrimStart();
            for (int i = 0; i < skip; i++)
            {
                s = s.Substring(s.IndexOfAny(new[] { ' ', '\t' })).TrimStart();
            }
            return s.Trim();
        }

        /// <summary>
        /// Uses the invariant culture, so 0.5 parses the same under any system locale.
        /// </summary>
        private static float Num(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        private static Vector3 Vec(string[] w, int i)
        {
            return new Vector3(Num(w[i]), Num(w[i + 1]), Num(w[i + 2]));
        }

        // true|false, number (double), X,Y,Z (Vector3), {..} or [..] (JsonData), else string.
        private static object Value(string s)
        {
            if (s == "true" || s == "false") return s == "true";
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            var parts = s.Split(',');
            if (parts.Length == 3 && parts.All(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
                return new Vector3(Num(parts[0]), Num(parts[1]), Num(parts[2]));
            if (s.StartsWith("{") || s.StartsWith("[")) return JsonMapper.ToObject(s);
            return s;
        }

        /// <summary>
        /// A string aimed at a Component, GameObject or Transform is always read as an object name,
        /// because these checks come before the type match.
        /// </summary>
        private object Convert(object val, Type type)
        {
            if (val is string s && typeof(Component).IsAssignableFrom(type)) return Find(s).GetComponent(type);
            if (val is string s2 && type == typeof(GameObject)) return Find(s2);
            if (val is string s3 && type == typeof(Transform)) return Find(s3).transform;
            // An enum takes its name as text, or a number such as 2 from Value.
            if (type.IsEnum) return Enum.Parse(type, val.ToString());
            // A value already of the target type passes unchanged, e.g. a string for a string
            // field or a Vector3 for a Vector3 field.
            if (type.IsInstanceOfType(val)) return val;
            // An event handler: prints TAG and the payload each time it fires.
            if (val is string s5 && type == typeof(Action<object>)) return (Action<object>)(p => _out.WriteLine($"{s5} {Text(p)}"));
            if (val is string s6 && type == typeof(Action<float>)) return (Action<float>)(p => _out.WriteLine($"{s6} {p}"));
            // A hook: prints TAG and its payload list each time it fires.
            if (val is string s4 && type == typeof(Action<List<object>>))
                return (Action<List<object>>)(p => _out.WriteLine($"{s4} {string.Join(", ", p.Select(o => o is UnityEngine.Object u ? u.name : Text(o)))}"));
            // [..] to an array, {..} to a dictionary; items and keys as for attr, or object names.
            if (val is JsonData js && type.IsArray)
            {
                var arr = Array.CreateInstance(type.GetElementType(), js.Count);
                // The text of each item goes back through Value, so ["cup",2] gives a string and a
                // number before conversion to the element type.
                for (int i = 0; i < js.Count; i++) arr.SetValue(Convert(Value(js[i].ToString()), type.GetElementType()), i);
                return arr;
            }
            if (val is JsonData jd && typeof(IDictionary).IsAssignableFrom(type))
            {
                // The type needs a parameterless constructor and two generic arguments, the key
                // type and the value type.
                var dict = (IDictionary)Activator.CreateInstance(type);
                var kv = type.GetGenericArguments();
                foreach (string k in jd.Keys) dict[Convert(Value(k), kv[0])] = Convert(Value(jd[k].ToString()), kv[1]);
                return dict;
            }
            // Anything else goes through ChangeType, e.g. double 3 for an int member gives 3; text
            // that does not fit throws.
            return System.Convert.ChangeType(val, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null prints as nothing, JSON as JSON text, and a dictionary as {key: value, ...} with
        /// each value formatted the same way.
        /// </summary>
        private static string Text(object p)
        {
            if (p == null) return "";
            if (p is JsonData json) return json.ToJson();
            if (p is IDictionary dict) return "{" + string.Join(", ", dict.Keys.Cast<object>().Select(k => k + ": " + Text(dict[k]))) + "}";
            return p.ToString();
        }
    }
}
