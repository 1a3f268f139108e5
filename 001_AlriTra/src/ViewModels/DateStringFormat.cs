/*
 * Date formats with fixed explicit values, not declaration order.
 */
namespace AlriTra.ViewModels;

public enum DateStringFormat
{
    Short = 300,
    Medium = 400,
    Long = 401,
}
