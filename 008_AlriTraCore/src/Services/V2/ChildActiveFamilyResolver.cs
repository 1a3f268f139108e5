/*
 * Finds the id of the family a child currently has active by fetching the child's families and
 * taking the first one with IsActive set.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services.V2;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace AlriTra.Core.Services.V2;

public class ChildActiveFamilyResolver : IChildActiveFamilyResolver
{
    private readonly IUserServiceV2 _userServiceV2;
    private readonly ILoggerService _logger;

    public ChildActiveFamilyResolver(
        IUserServiceV2 userServiceV2,
        ILoggerService logger)
    {
        _userServiceV2 = userServiceV2;
        _logger = logger;
    }

    public async Task<string?> ResolveChildActiveFamilyIdAsync(string childUserId)
    {
        try
        {
            var families = await _userServiceV2.GetChildFamiliesAsync(childUserId);
            // Null comes back when the list is null or no family is active.
            return families?.FirstOrDefault(f => f.IsActive)?.Id;
        }
        catch (Exception ex)
        {
            // Failures are logged with the child id and also yield null, so callers cannot tell an
            // error from no active family.
            _logger.LogException(new Exception(
                $"Failed to resolve active family for child {childUserId}", ex));
            return null;
        }
    }
}
