using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;

using AlriTra.Core;
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.ViewModels;

using CommunityToolkit.Mvvm.DependencyInjection;

namespace AlriTra.Views;

/// <summary>
/// Triage surface for the things a parent is most likely to act on: bedtime
/// requests, and scheduled reports kids haven't submitted. Each row offers a
/// one-click "request more time" or "approve" depending on what's owed.
/// </summary>
public sealed partial class NotificationCenterPage : Page
{
    /// <summary>
    /// This page only hosts the XAML layout and adds no code-behind logic of its own.
    /// </summary>
    public NotificationCenterPage()
    {
        this.InitializeComponent();
    }
}
