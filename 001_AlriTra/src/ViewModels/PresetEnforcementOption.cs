/*
 * Pairs a label string with a value string in an immutable record.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using AlriTra.Core.Helpers;
using AlriTra.ViewModels;

namespace AlriTra.ViewModels;

/// <summary>
/// Equality compares both strings, not references.
/// </summary>
public sealed record PresetEnforcementOption(string Label, string Value);
