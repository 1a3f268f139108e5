/*
 * Holds a user's optional id and name.
 */
namespace AlriTra.Core.Models.User;

public class UserData
{
    public string? Id { get; set; }
    public string? Name { get; set; }
}
