/*
 * Named URL keys, split into three blank-line-separated groups.
 */
namespace B2C.Definitions.Types;

public enum AzUrl
{
    Graph,
    GraphDefault,
    GraphUser,
    GraphParams,
    
    ClientCredentials,
    Authenticate,
    Scope,
    
    PasswordReset    
}
