/*
 * One triage list entry with a fixed Key, holding either a pending request card or, when Request
 * is null, a quest review, plus an optional member card and title and detail text. Setting Request
 * notifies IsRequest and IsQuestReview, which are always opposite.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Models;

public sealed partial class TriageItem : ObservableObject {
    public TriageItem(string key) {
        Key = key;
    }

    public string Key { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsRequest))]
    [NotifyPropertyChangedFor(nameof(IsQuestReview))]
    private PendingRequestCard? _request;

    [ObservableProperty]
    private FamilyMemberCard? _member;

    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _detail = string.Empty;

    public bool IsRequest => Request != null;
    public bool IsQuestReview => Request == null;
}
