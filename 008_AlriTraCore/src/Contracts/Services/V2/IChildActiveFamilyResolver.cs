/*
 * Contract that resolves a child's active family id, which may be null.
 */
namespace AlriTra.Core.Contracts.Services.V2;

public interface IChildActiveFamilyResolver
{
    Task<string?> ResolveChildActiveFamilyIdAsync(string childUserId);
}
