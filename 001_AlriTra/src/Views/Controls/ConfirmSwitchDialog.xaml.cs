/*
 * Shows a confirmation dialog for moving a child from one family to another, building its display
 * strings from the constructor arguments for the XAML to bind to. In normal mode, the change takes
 * effect at once. In request mode, a parent in the current family must approve it first, so the
 * title, body and primary button all use request wording.
 */
using AlriTra.Core.Models.Family;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace AlriTra.Views.Controls
{
    public sealed partial class ConfirmSwitchDialog : ContentDialog
    {
        public ConfirmSwitchDialog(
            string childName,
            string currentFamilyName,
            string targetFamilyName,
            RuleSummary currentRules,
            RuleSummary targetRules,
            bool isRequestMode = false)
        {
            ChildName = childName;
            CurrentFamilyName = currentFamilyName;
            TargetFamilyName = targetFamilyName;
            CurrentRules = currentRules;
            TargetRules = targetRules;
            IsRequestMode = isRequestMode;

            InitializeComponent();

            // Because this runs after InitializeComponent, it replaces any primary button text the
            // XAML set.
            if (isRequestMode)
                PrimaryButtonText = "Send request";
        }

        public bool IsRequestMode { get; }

        public string TitleText => IsRequestMode
            ? "Request to switch your family?"
            : $"Switch {ChildFirstName}'s active family?";

        public string BodyText => IsRequestMode
            ? $"A parent in {CurrentFamilyName} must approve before anything changes. You keep {CurrentFamilyName}'s rules until then."
            : $"{ChildFirstName}'s devices will immediately start enforcing {TargetFamilyName}'s rules instead of {CurrentFamilyName}'s.";

        public string NowLabel => $"NOW · {CurrentFamilyName.ToUpperInvariant()}";

        public string AfterLabel => $"AFTER · {TargetFamilyName.ToUpperInvariant()}";

        public string ChildName { get; }

        public string ChildFirstName
        {
            // Only the text before the first space counts as the first name, so "Ann Marie Lee"
            // gives "Ann". A name with no space, or one whose first space is at index 0, is
            // returned whole. A blank or null name becomes "this child".
            get
            {
                if (string.IsNullOrWhiteSpace(ChildName))
                    return "this child";
                var firstSpace = ChildName.IndexOf(' ');
                return firstSpace > 0 ? ChildName[..firstSpace] : ChildName;
            }
        }

        public string CurrentFamilyName { get; }

        public string TargetFamilyName { get; }

        public RuleSummary CurrentRules { get; }

        public RuleSummary TargetRules { get; }
    }
}
