// Stand-in for the lab maker's Autofac add-on: marks a class the container registers as its interfaces.
using System;

namespace Autofac
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public bool Singleton { get; set; }
    }
}
