/*
 * Its message names the failed HTTP method, such as GET or POST.
 */
namespace B2C.Exceptions;

public class B2CRequestException(HttpMethod method) : B2CException($"Error during {method} request to user directoy")
{ }
