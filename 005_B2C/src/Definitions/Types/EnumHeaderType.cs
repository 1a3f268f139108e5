/*
 * HeaderType has sixteen keys and JwtClaims two claim names; ToString yields each member's exact
 * spelling.
 */
namespace B2C.Definitions.Types;

public enum HeaderType
{
    grant_type,
    client_id,
    client_secret,
    scope,
    username,
    password,
    forceChangePasswordNextSignIn,
    signInName,
    issuer,
    issuerAssignedId,
    refresh_token,
    response_type,
    email,
    policy,
    redirect_uri,
    nonce,
}

public enum JwtClaims
{
    oid,
    emails,
}
