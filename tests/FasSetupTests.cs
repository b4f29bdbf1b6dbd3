/*
 * Runs FasSetup.RegisterAllFasDependencies on a fresh service collection with in-memory
 * configuration, using registration classes that each leave a distinct singleton behind. The tests
 * resolve those singletons to check three things: plain registrations see the configuration,
 * generic ones are closed over TestDbContext and TestUser, and a class with both interfaces
 * contributes both. Abstract and open generic subclasses must cause no failure.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RalteVex.FAS.Setup;
using Xunit;

namespace RalteVex.FAS.Setup.Tests;

public class TestDbContext : DbContext
{
}

public class TestUser : IdentityUser<Guid>
{
}

public record Greeting(string Text);

public record ClosedTypes(Type Context, Type User);

public class PlainRegistration : IFasDependencyRegistration
{
    public void Register(IServiceCollection services, IConfigurationRoot configurationRoot)
    {
        services.AddSingleton(new Greeting(configurationRoot["Greeting"]));
    }
}

public class GenericRegistration : IFasDependencyRegistrationWithGenerics
{
    public void Register<TContext, TIdentityUser>(IServiceCollection services, IConfigurationRoot configurationRoot)
        where TContext : DbContext
        where TIdentityUser : IdentityUser<Guid>, new()
    {
        services.AddSingleton(new ClosedTypes(typeof(TContext), typeof(TIdentityUser)));
    }
}

public class BothRegistration : IFasDependencyRegistration, IFasDependencyRegistrationWithGenerics
{
    public void Register(IServiceCollection services, IConfigurationRoot configurationRoot)
    {
        // This method and the generic one below register the only string services, so the ordering
        // test sees exactly these two.
        services.AddSingleton("plain");
    }

    /// <summary>
    /// Explicit implementation inherits its constraints from the interface and is reachable only
    /// through it.
    /// </summary>
    void IFasDependencyRegistrationWithGenerics.Register<TContext, TIdentityUser>(IServiceCollection services, IConfigurationRoot configurationRoot)
    {
        services.AddSingleton("generic");
    }
}

public abstract class AbstractRegistration : BothRegistration
{
}

/// <summary>
/// Cannot be instantiated until closed over a type argument.
/// </summary>
public class OpenRegistration<T> : BothRegistration
{
}

public class FasSetupTests
{
    /// <summary>
    /// Every call builds a new collection and provider, so tests share no singletons.
    /// </summary>
    private static IServiceProvider Run()
    {
        var services = new ServiceCollection();
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["Greeting"] = "Hi" })
            .Build();
        FasSetup.RegisterAllFasDependencies<TestDbContext, TestUser>(services, configuration);
        return services.BuildServiceProvider();
    }

    [Fact]
    public void PlainRegistrationRunsWithConfiguration()
    {
        Assert.Equal("Hi", Run().GetRequiredService<Greeting>().Text);
    }

    [Fact]
    public void GenericRegistrationIsClosedOverCallerTypes()
    {
        var closed = Run().GetRequiredService<ClosedTypes>();
        Assert.Equal(typeof(TestDbContext), closed.Context);
        Assert.Equal(typeof(TestUser), closed.User);
    }

    [Fact]
    public void ClassWithBothInterfacesAndExplicitGenericRegistersTwice()
    {
        // Sequence equality checks order, so plain must come before generic, each once.
        Assert.Equal(new[] { "plain", "generic" }, Run().GetServices<string>());
    }

    [Fact]
    public void AbstractAndOpenGenericClassesAreSkipped()
    {
        // Record.Exception returns null only if Run throws nothing.
        Assert.Null(Record.Exception(Run));
    }
}
