/*
 * Builds a web host, passes its service collection and configuration to
 * FasSetup.RegisterAllFasDependencies closed over AppDbContext and AppUser, and then prints the
 * services that the two registration classes below add. The host is only built and is never
 * started.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RalteVex.FAS.Setup;

var builder = WebApplication.CreateBuilder(args);
FasSetup.RegisterAllFasDependencies<AppDbContext, AppUser>(builder.Services, builder.Configuration);
var app = builder.Build();

// GetRequiredService throws if no registration added a Greeting.
Console.WriteLine(app.Services.GetRequiredService<Greeting>().Text);
var closed = app.Services.GetRequiredService<ClosedTypes>();
Console.WriteLine($"{closed.Context.Name} {closed.User.Name}");

public class AppDbContext : DbContext
{
}

public class AppUser : IdentityUser<Guid>
{
}

public record Greeting(string Text);

public record ClosedTypes(Type Context, Type User);

public class GreetingRegistration : IFasDependencyRegistration
{
    public void Register(IServiceCollection services, IConfigurationRoot configurationRoot)
    {
        // The configuration indexer returns null for a missing key, so Text can be null.
        services.AddSingleton(new Greeting(configurationRoot["Greeting"]));
    }
}

public class TypesRegistration : IFasDependencyRegistrationWithGenerics
{
    public void Register<TContext, TIdentityUser>(IServiceCollection services, IConfigurationRoot configurationRoot)
        where TContext : DbContext
        where TIdentityUser : IdentityUser<Guid>, new()
    {
        // typeof records the types the caller closed the method over, AppDbContext and AppUser
        // here.
        services.AddSingleton(new ClosedTypes(typeof(TContext), typeof(TIdentityUser)));
    }
}
