/*
 * Builds a host with build-time and scope validation for each platform's service registrations
 * plus that platform's hub. Building the app throws if any registered service, the hub included,
 * needs a dependency that was never registered, or resolves a scoped service from the root.
 */
using MiraDex.BackgroundService;
using MiraDex.BackgroundService.Hubs;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace MiraDex.Tests.Service;

public class RegistrationTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PlatformRegistrations_ResolveEveryHubDependency(bool windows)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Host.UseDefaultServiceProvider(options =>
        {
            options.ValidateOnBuild = true;
            options.ValidateScopes = true;
        });
        builder.Services.AddSignalR();
        _ = windows
            ? builder.Services.RegisterServicesWindows().AddScoped<ReporterMessageHubWindows>()
            : builder.Services.RegisterServicesMac().AddScoped<ReporterMessageHubMac>();

        using var app = builder.Build();
    }
}
