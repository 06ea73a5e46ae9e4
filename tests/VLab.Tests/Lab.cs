using System;
using System.IO;
using System.Linq;
using LabHost;
using UnityEngine;
using VLabInteractiveAbility;
using VLabInteractiveAbility.ActorSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VLab.Tests
{
    /// <summary>
    /// Runs LabHost command lines in-process, as the program would, and keeps what it printed.
    /// The engine is one static scene, so each test names its objects apart.
    /// </summary>
    public class Lab
    {
        private readonly StringWriter _out = new StringWriter();
        public readonly Host Host;

        public Lab()
        {
            Host = new Host(_out);
        }

        public string Run(string script)
        {
            foreach (var line in script.Split('\n'))
            {
                Host.Execute(line);
            }
            return _out.ToString();
        }

        public string Output => _out.ToString();

        public static GameObject Object(string name) => GameObject.Find(name);

        public static IActor Actor(string name) => InteractAbilitySystem.GetActor(Object(name));
    }

    /// <summary>
    /// Ends each test by destroying what its scene left (the host's singletons stay), so that
    /// tests neither see nor pay for each other's objects.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        public void Dispose()
        {
            // States end first, so that what they hand back to pools is still alive.
            foreach (var actorComponent in UnityEngine.Object.FindObjectsOfType<ActorComponent>())
            {
                actorComponent.actor?.RemoveAllState();
            }
            EngineLoop.Frame();
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => !t.parent && !t.name.StartsWith("[Singleton]")))
            {
                UnityEngine.Object.Destroy(t.gameObject);
            }
            EngineLoop.Frame();
        }
    }
}
