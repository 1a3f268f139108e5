/*
 * When navigated to with a string user ID, loads the family from the service and sets Item to the
 * member with that ID for binding; any other parameter leaves Item unchanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Family;

namespace AlriTra.ViewModels;

public partial class UsageSettingsDetailViewModel : ObservableRecipient, INavigationAware
{
    private readonly IFamilyServiceV2 _familyServiceV2;

    [ObservableProperty]
    private FamilyMember item;

    public UsageSettingsDetailViewModel(IFamilyServiceV2 familyServiceV2)
    {
        _familyServiceV2 = familyServiceV2;
    }

    public async void OnNavigatedTo(object parameter)
    {
        if (parameter is string userID)
        {
            var familyResult = await _familyServiceV2.GetFamilyAsync();
            var family = familyResult.ToFamilyData();
            
            // First throws if no member has this ID.
            this.Item = family.Members.First(i => i.UserId == userID);
        }
    }

    public void OnNavigatedFrom()
    {
    }
}
