/*
 * Declares an empty class that has no fields or methods.
 */
namespace AlriTra.ViewModels;

public class BarChartSeriesBaseModel
{
}
