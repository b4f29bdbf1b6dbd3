/*
 * Declares the contracts FasSetup finds by scanning loaded assemblies; it creates each
 * implementing class through a parameterless constructor and calls Register on that new instance.
 */
using System;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace RalteVex.FAS.Setup;

public interface IFasDependencyRegistration
{
    void Register(IServiceCollection services, IConfigurationRoot configurationRoot);
}

public interface IFasDependencyRegistrationWithGenerics
{
    /// <summary>
    /// FasSetup binds TContext and TIdentityUser to its own type arguments before invoking this.
    /// </summary>
    public void Register<TContext, TIdentityUser>(IServiceCollection services, IConfigurationRoot configurationRoot)
        where TContext : DbContext
        where TIdentityUser : IdentityUser<Guid>, new();
}
