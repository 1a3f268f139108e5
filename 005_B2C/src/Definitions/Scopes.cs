using System.Security;
using B2C.Definitions.Types;

namespace B2C.Definitions;
/// <summary>
/// The entries here drive ScopesFormatter.GetScope. A null right emits the bare scope name.
/// </summary>
public record Scopes
{  /// <summary>
   ///  Represents the recommended read scopes for a B2C scenario. Since openid is the most basic scope it should
   ///  ALWAYS be included. The offline_access Scope allows refreshing either the access or id tokens
   /// </summary>
    public static Dictionary<Scope, Right?> Dictionary = new Dictionary<Scope, Right?>
    {
        // Scope is a custom defined scope from the Azure AD B2C portal. The .read is a right that is available on the Portal currently. Should have liberty to configure these rights, but HARDCODED for now.
        // ScopeName.Read is a defined enum value in a general sense, NOT for a specific B2C record as a corollary, nor the respective portal database. 
        { Scope.Parent, Right.ReadWrite },
        { Scope.openid, null },
        { Scope.offline_access, null },
    };
}
