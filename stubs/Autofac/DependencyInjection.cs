// Stand-in for the lab maker's Autofac add-on: the static container the host program builds.
using System.Reflection;

namespace Autofac
{
    public static class DependencyInjection
    {
        public static IContainer Container { get; set; }

        // Registers every [Register] class of the assemblies as its interfaces; the host calls this before Build().
        public static void RegisterMarked(ContainerBuilder builder, params Assembly[] assemblies)
        {
            foreach (var assembly in assemblies)
            {
                foreach (var type in assembly.GetTypes())
                {
                    var attribute = type.GetCustomAttribute<RegisterAttribute>();
                    if (attribute == null || type.IsAbstract)
                    {
                        continue;
                    }
                    var registration = builder.RegisterType(type).AsImplementedInterfaces();
                    if (attribute.Singleton)
                    {
                        registration.SingleInstance();
                    }
                    else
                    {
                        registration.InstancePerDependency();
                    }
                }
            }
        }
    }
}
