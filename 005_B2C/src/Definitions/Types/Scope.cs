/*
 * Three scope members; Parent comes first, so default(Scope) is Parent.
 */
namespace B2C.Definitions.Types;

public enum Scope
{
    Parent,
    openid,
    offline_access
}
