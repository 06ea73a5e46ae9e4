using System.IO;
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
}
