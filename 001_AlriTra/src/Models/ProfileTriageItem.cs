using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

namespace AlriTra.Models
{
    /// <summary>
    /// In-memory representation of a Windows account on the device that the Profile Triage
    /// wizard is currently walking the user through. Lives only as long as the wizard window
    /// is open — never persisted to the family document or to disk.
    ///
    /// Mutable in-place (UI toggles flip State / ChildProfileId directly).
    /// </summary>
    public class ProfileTriageItem
    {
        /// <summary>
        /// Identity, name, picture and flags are fixed at construction; only State and
        /// ChildProfileId change afterwards.
        /// </summary>
        public string Sid { get; }
        public string Username { get; }
        public string DisplayName { get; }
        public ImageSource? Picture { get; }
        public bool IsAdminDisplay { get; }
        public bool IsPasswordProtectedDisplay { get; }

        /// <summary>
        /// Every account starts untriaged; the wizard flips this in place as the user sorts it.
        /// </summary>
        public ProfileTriageState State { get; set; } = ProfileTriageState.Untriaged;

        /// <summary>
        /// Set when State == Child.
        /// - If the user picked an existing profile to merge to: that existing profile's id.
        /// - If the user chose "add new": the id of the newly created local ChildProfile.
        /// </summary>
        public string? ChildProfileId { get; set; }
    }
}
