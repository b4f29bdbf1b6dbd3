using System;
using System.Linq;
using System.Reflection;
using RalteVex.FAS.Setup;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace RalteVex.FAS.Setup;

/// <summary>
/// Scans every assembly already loaded into the current AppDomain, so registration classes in
/// assemblies not yet loaded at call time are never found.
/// </summary>
public class FasSetup
{
    public static void RegisterAllFasDependencies<YourDbContext, YourIdentityUser>(IServiceCollection services, IConfigurationRoot configurationRoot) where YourDbContext : Microsoft.EntityFrameworkCore.DbContext where YourIdentityUser : IdentityUser<Guid>, new()
    {
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            // Assemblies whose full name starts with this prefix are skipped before GetTypes is
            // called on them.
            if(assembly.FullName.StartsWith("Microsoft.AspNetCore.Server.IIS"))
            {
                continue;   
            }
            
            var types = assembly.GetTypes();
            // Abstract and open generic classes are skipped, as CreateInstance would throw on them.
            var registrationClasses = types.Where(t => typeof(IFasDependencyRegistration).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract && !t.ContainsGenericParameters);

            foreach (var t in registrationClasses)
            {
                // Needs a public parameterless constructor; any exception from a constructor or
                // Register stops the whole scan.
                var instance = (IFasDependencyRegistration)Activator.CreateInstance(t);
                instance.Register(services, configurationRoot);
            }

            // Rejestracja klas implementujących IFasDependencyRegistrationWithGenerics
            var registrationClassesWithGenerics = assembly.GetTypes()
                .Where(t => t.GetInterfaces().Any(i => i == typeof(IFasDependencyRegistrationWithGenerics)) && !t.IsAbstract && !t.ContainsGenericParameters);

            // A class implementing both interfaces is registered twice, once through each loop.
            foreach (var t in registrationClassesWithGenerics.ToList())
            {
                // Looked up on the interface, so neither an explicit implementation nor another
                // public Register hides it.
                var registerMethod = typeof(IFasDependencyRegistrationWithGenerics).GetMethod("Register");
                if (registerMethod != null)
                {
                    // Dostosowanie metody w celu użycia konkretnych typów context i identityUser
                    var genericRegisterMethod = registerMethod.MakeGenericMethod(typeof(YourDbContext), typeof(YourIdentityUser));

                    // Tworzenie wystąpienia klasy
                    var instance = Activator.CreateInstance(t);

                    // Wywołanie metody Register dynamicznie
                    genericRegisterMethod.Invoke(instance, [services, configurationRoot]);
                }
            }
        }
    }
}
