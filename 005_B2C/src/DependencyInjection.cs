/*
 * Registers the B2C HTTP client, configuration service and main service with the
 * dependency-injection container, and returns the same collection so calls can be chained.
 */
using B2C.Contracts.Services;
using B2C.Services;
using Microsoft.Extensions.DependencyInjection;

namespace B2C;

public static class DependencyInjection
{
    public static IServiceCollection AddB2C(this IServiceCollection services)
    {
        services.AddHttpClient<IHttpB2CService, HttpB2CService>();
        services.AddSingleton<IHttpB2CService, HttpB2CService>();
        services.AddScoped<IB2C_ConfigureService, B2C_ConfigureService>();
        services.AddScoped<IB2CService, B2CService>();

        return services;
    }
}
