/*
 * Binds a page's code-built controls to its view model in code rather than in markup.
 * ApplyViewModelBindings calls Bind once for each element property. Bind builds a Binding whose
 * source is the ViewModel instance and whose path names one of its properties. When a converter
 * key is given, Bind resolves that converter through LookupConverter, which checks page resources
 * before application resources. ViewModel must already be assigned before ApplyViewModelBindings
 * runs, because each binding captures it as its source when the binding is created.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.ViewModels;
using AlriTra.ViewModels.Support;
using Microsoft.Extensions.DependencyInjection;
using System;
using AlriTra.Core.Models;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Messages;
using AlriTra.Core.Services;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.Interfaces;
using AlriTra.Core.Utils;
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.Services.Interfaces;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

namespace AlriTra.Views
{
    /// <summary>
    /// 家庭管理页面。
    /// </summary>
    public sealed partial class FamilyManagementPage : Page
    {
        /// <summary>
        /// Each key must match a converter resource in the page's or the application's resource
        /// dictionary, since LookupConverter resolves converters by this string alone.
        /// </summary>
        private const string BooleanToVisibilityConverterKey = "BooleanToVisibilityConverter";
        private const string StringToVisibilityConverterKey = "StringToVisibilityConverter";
        /// <summary>
        /// Passed to the converter as its parameter. How it changes the result depends on the
        /// converter resource, not on this page.
        /// </summary>
        private const string InvertParameter = "Invert";

        /// <summary>
        /// 页面使用的 ViewModel。
        /// </summary>
        public FamilyManagementViewModel ViewModel { get; }

        // 与 ViewModel 绑定的界面元素
        private readonly ContentDialog FamilyDialog = new ContentDialog();
        /// <summary>
        /// These are the instances that ApplyViewModelBindings targets. Being readonly, they cannot
        /// be swapped for new controls after their bindings are set.
        /// </summary>
        private readonly Grid LoadingOverlay = new Grid();
        private readonly ProgressBar RefreshProgressBar = new ProgressBar();
        private readonly ComboBox CreateFamilyTimeZoneComboBox = new ComboBox();
        private readonly TextBox FamilyNameTextBox = new TextBox();
        private readonly TextBlock FamilyNameErrorText = new TextBlock();
        private readonly TextBox FirstNameTextBox = new TextBox();
        private readonly TextBlock FirstNameErrorText = new TextBlock();
        private readonly TextBlock CreateFamilySubmitErrorText = new TextBlock();
        private readonly ComboBox RoleComboBox = new ComboBox();
        private readonly TextBlock InviteSubmitErrorText = new TextBlock();
        private readonly TextBox EmailTextBox = new TextBox();
        private readonly TextBlock EmailErrorText = new TextBlock();
        private readonly TextBox NameTextBox = new TextBox();
        private readonly TextBlock NameErrorText = new TextBlock();
        private readonly StackPanel ContentPanel = new StackPanel();
        private readonly StackPanel ChildMemberCardsSection = new StackPanel();
        private readonly StackPanel AdultMembersSection = new StackPanel();
        private readonly StackPanel InviteMembersPanel = new StackPanel();
        private readonly StackPanel NoFamilyPanel = new StackPanel();
        private readonly StackPanel NoChildrenEmptyStatePanel = new StackPanel();
        private readonly TextBlock NoFamilyDescriptionTextBlock = new TextBlock();
        private readonly Button EmptyStateActionButton = new Button();
        private readonly StackPanel PendingInvitationsSection = new StackPanel();
        private readonly ItemsRepeater PendingInvitationsRepeater = new ItemsRepeater();
        private readonly ItemsRepeater AdultMembersRepeater = new ItemsRepeater();
        private readonly ItemsRepeater ChildMemberCardsRepeater = new ItemsRepeater();
        private readonly Button FamilySwitchingButton = new Button();
        private readonly Button InviteMemberButton = new Button();
        private readonly Button FamilyActionsButton = new Button();
        private readonly MenuFlyoutItem LeaveFamilyMenuItem = new MenuFlyoutItem();
        private readonly Button FamilyDetailsButton = new Button();
        private readonly ComboBox FamilyTimeZoneComboBox = new ComboBox();

        /// <summary>
        /// 将界面元素绑定到 ViewModel。
        /// </summary>
        private void ApplyViewModelBindings()
        {
            // The dialog's primary button follows IsSubmitButtonEnabled, so the view model decides
            // when submission is allowed.
            Bind(FamilyDialog, ContentDialog.IsPrimaryButtonEnabledProperty, nameof(FamilyManagementViewModel.IsSubmitButtonEnabled), BindingMode.OneWay);

            Bind(LoadingOverlay, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.IsLoading), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            // The content panel binds the same IsLoading flag as the overlay but passes Invert, so
            // the converter can give it the opposite visibility.
            Bind(ContentPanel, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.IsLoading), BindingMode.OneWay, BooleanToVisibilityConverterKey, InvertParameter);
            // Refresh uses its own flag. The content panel depends only on IsLoading, so a refresh
            // shows the progress bar without hiding content.
            Bind(RefreshProgressBar, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.IsRefreshing), BindingMode.OneWay, BooleanToVisibilityConverterKey);

            // 创建家庭
            Bind(CreateFamilyTimeZoneComboBox, ItemsControl.ItemsSourceProperty, nameof(FamilyManagementViewModel.TimeZonePresets), BindingMode.OneWay);
            // Two-way, so a user's pick writes back to SelectedCreateFamilyTimeZone. The selected
            // item must be one of TimeZonePresets to appear selected.
            Bind(CreateFamilyTimeZoneComboBox, Selector.SelectedItemProperty, nameof(FamilyManagementViewModel.SelectedCreateFamilyTimeZone), BindingMode.TwoWay);
            Bind(FamilyNameTextBox, TextBox.TextProperty, nameof(FamilyManagementViewModel.FamilyName), BindingMode.TwoWay);
            Bind(FamilyNameErrorText, TextBlock.TextProperty, nameof(FamilyManagementViewModel.FamilyNameError), BindingMode.OneWay);
            // Visibility comes from the same error string as the text, so the message block shows
            // or collapses according to how the string converter treats that value.
            Bind(FamilyNameErrorText, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.FamilyNameError), BindingMode.OneWay, StringToVisibilityConverterKey);
            Bind(FirstNameTextBox, TextBox.TextProperty, nameof(FamilyManagementViewModel.FirstName), BindingMode.TwoWay);
            Bind(FirstNameErrorText, TextBlock.TextProperty, nameof(FamilyManagementViewModel.FirstNameError), BindingMode.OneWay);
            Bind(FirstNameErrorText, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.FirstNameError), BindingMode.OneWay, StringToVisibilityConverterKey);
            // This text block and InviteSubmitErrorText both read the single SubmitError property.
            // Whatever message the view model sets reaches both dialogs' error text.
            Bind(CreateFamilySubmitErrorText, TextBlock.TextProperty, nameof(FamilyManagementViewModel.SubmitError), BindingMode.OneWay);

            // 邀请成员
            Bind(RoleComboBox, ItemsControl.ItemsSourceProperty, nameof(FamilyManagementViewModel.FamilyRoles), BindingMode.OneTime);
            // Two-way, so the chosen role flows back to SelectedRole for the invite submission to
            // use.
            Bind(RoleComboBox, Selector.SelectedItemProperty, nameof(FamilyManagementViewModel.SelectedRole), BindingMode.TwoWay);
            Bind(InviteSubmitErrorText, TextBlock.TextProperty, nameof(FamilyManagementViewModel.SubmitError), BindingMode.OneWay);
            Bind(InviteSubmitErrorText, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.SubmitError), BindingMode.OneWay, StringToVisibilityConverterKey);
            Bind(EmailTextBox, TextBox.TextProperty, nameof(FamilyManagementViewModel.Email), BindingMode.TwoWay);
            Bind(EmailErrorText, TextBlock.TextProperty, nameof(FamilyManagementViewModel.EmailError), BindingMode.OneWay);
            Bind(EmailErrorText, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.EmailError), BindingMode.OneWay, StringToVisibilityConverterKey);
            Bind(NameTextBox, TextBox.TextProperty, nameof(FamilyManagementViewModel.Name), BindingMode.TwoWay);
            Bind(NameErrorText, TextBlock.TextProperty, nameof(FamilyManagementViewModel.NameError), BindingMode.OneWay);
            Bind(NameErrorText, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.NameError), BindingMode.OneWay, StringToVisibilityConverterKey);

            // 成员与状态区域
            Bind(ChildMemberCardsSection, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.ShowChildMemberCardsSection), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            Bind(AdultMembersSection, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.HasAdultMembers), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            // The invite panel and the invite button share CanInviteMembers, so they appear and
            // disappear together.
            Bind(InviteMembersPanel, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.CanInviteMembers), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            Bind(InviteMemberButton, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.CanInviteMembers), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            // NoFamilyPanel takes the inverted HasFamily value, while FamilyDetailsButton on the
            // next line takes it directly. The two swap as a family appears or goes away.
            Bind(NoFamilyPanel, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.HasFamily), BindingMode.OneWay, BooleanToVisibilityConverterKey, InvertParameter);
            Bind(FamilyDetailsButton, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.HasFamily), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            Bind(NoChildrenEmptyStatePanel, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.ShowNoChildrenEmptyState), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            Bind(NoFamilyDescriptionTextBlock, TextBlock.TextProperty, nameof(FamilyManagementViewModel.NoFamilyDescriptionText), BindingMode.OneWay);
            // The empty-state button gets its label from ActionButtonText and its visibility from
            // a separate flag. Text and presence can therefore change independently.
            Bind(EmptyStateActionButton, ContentControl.ContentProperty, nameof(FamilyManagementViewModel.ActionButtonText), BindingMode.OneWay);
            Bind(EmptyStateActionButton, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.CanCreateFamilyFromEmptyState), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            Bind(PendingInvitationsSection, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.HasPendingInvitations), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            // One-way, so replacing the PendingInvitations collection on the view model swaps the
            // repeater's source.
            Bind(PendingInvitationsRepeater, ItemsRepeater.ItemsSourceProperty, nameof(FamilyManagementViewModel.PendingInvitations), BindingMode.OneWay);
            // One-time: the repeater keeps the first AdultMembers instance it reads. Later changes
            // appear only if that same collection raises change notifications, not if the property
            // is reassigned.
            Bind(AdultMembersRepeater, ItemsRepeater.ItemsSourceProperty, nameof(FamilyManagementViewModel.AdultMembers), BindingMode.OneTime);
            // Same one-time rule as the adult members repeater. ChildMemberCards must be updated
            // in place rather than replaced.
            Bind(ChildMemberCardsRepeater, ItemsRepeater.ItemsSourceProperty, nameof(FamilyManagementViewModel.ChildMemberCards), BindingMode.OneTime);

            // 家庭操作
            Bind(FamilySwitchingButton, ButtonBase.CommandProperty, nameof(FamilyManagementViewModel.OpenFamilySwitchingCommand), BindingMode.OneTime);
            Bind(FamilySwitchingButton, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.CanManageFamilySwitching), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            Bind(FamilyActionsButton, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.HasFamilyActions), BindingMode.OneWay, BooleanToVisibilityConverterKey);
            Bind(LeaveFamilyMenuItem, UIElement.VisibilityProperty, nameof(FamilyManagementViewModel.CanLeaveFamily), BindingMode.OneWay, BooleanToVisibilityConverterKey);

            // 家庭时区
            Bind(FamilyTimeZoneComboBox, ItemsControl.ItemsSourceProperty, nameof(FamilyManagementViewModel.TimeZonePresets), BindingMode.OneWay);
        }

        /// <summary>
        /// 为元素的属性建立到 ViewModel 的绑定。
        /// </summary>
        private void Bind(FrameworkElement target, DependencyProperty property, string path, BindingMode mode, string converterKey = null, string converterParameter = null)
        {
            // Source is set explicitly to ViewModel, so these bindings do not depend on any
            // DataContext on the element or its ancestors. Paths come from nameof at the call
            // sites, so a renamed view model property breaks the build instead of leaving a
            // silent, dead binding.
            var binding = new Binding
            {
                Source = ViewModel,
                Path = new PropertyPath(path),
                Mode = mode,
            };

            // A converter parameter is applied only together with a converter. For example, the
            // ContentPanel call supplies BooleanToVisibilityConverter with Invert, while the
            // TextBox calls pass no key, so both stay null.
            if (converterKey != null)
            {
                binding.Converter = LookupConverter(converterKey);
                binding.ConverterParameter = converterParameter;
            }

            // SetBinding replaces any binding already on that property. Calling
            // ApplyViewModelBindings again re-creates each binding instead of stacking them.
            target.SetBinding(property, binding);
        }

        /// <summary>
        /// 先在页面资源中查找转换器，找不到时使用应用程序资源。
        /// </summary>
        private IValueConverter LookupConverter(string key)
        {
            // Page resources are checked first, so a page-level converter with the same key takes
            // precedence over the application's. The cast throws InvalidCastException if the
            // resource found is not an IValueConverter.
            return (IValueConverter)(Resources.ContainsKey(key) ? Resources[key] : Application.Current.Resources[key]);
        }
    }
}
