/*
 * Two optional string settings; each stays null until assigned.
 */
namespace AlriTra.Models;

public class LocalSettingsOptions
{
	public string? ApplicationDataFolder
	{
		get;
		set;
	}

	public string? LocalSettingsFile
	{
		get;
		set;
	}
}
