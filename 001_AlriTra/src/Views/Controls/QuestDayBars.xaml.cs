/*
 * A user control whose one piece of state is a bindable Days sequence of QuestDayBar items, held
 * in a dependency property rather than a field.
 */
using System.Collections.Generic;
using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views.Controls;

/// <summary>
/// QuestDayBars
/// </summary>
public sealed partial class QuestDayBars : UserControl
{
    /// <summary>
    /// The property is registered with a null default, so Days returns null until it is set or
    /// bound.
    /// </summary>
    public static readonly DependencyProperty DaysProperty = DependencyProperty.Register(
        "Days", typeof(IEnumerable<QuestDayBar>), typeof(QuestDayBars), new PropertyMetadata(null));

    public QuestDayBars()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Days.
    /// </summary>
    public IEnumerable<QuestDayBar> Days
    {
        get
        {
            return (IEnumerable<QuestDayBar>)GetValue(DaysProperty);
        }
        set
        {
            SetValue(DaysProperty, value);
        }
    }
}
