/*
 * Adds one fixed 30-second TimeSpan to the partial OverviewPage class.
 */
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.Views.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System;

namespace AlriTra.Views;

public sealed partial class OverviewPage : Page
{
    /// <summary>
    /// Static readonly, so every OverviewPage instance shares this one unchangeable value.
    /// </summary>
    private static readonly TimeSpan ParentOverviewRefreshInterval = TimeSpan.FromSeconds(30);
}
