/*
 * Extension helpers for app usage lists and display text. Promote reorders an observable
 * collection in place so matching items come first. It skips the work when the top item is already
 * active.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using AlriTra.ViewModels;


namespace AlriTra.Helpers.Extensions
{
    public static class AppTrackingViewModelExtension
    {
        public static void Promote(this ObservableCollection<AppUsageDetailViewModel> collection, Func<AppUsageDetailViewModel, bool> predicate)
        {
            // The skip test uses IsActive rather than the predicate, so a list whose first item is
            // active is left as it is.
            if (!collection.CollectionHasCorrectPromotion())
            {
                int newIndex = 0;
                for (int i = 0; i < collection.Count; i++)
                {
                    if (predicate(collection[i]))
                    {
                        // Matching items keep their relative order: for [A, B*, C, D*], Move(1,0)
                        // gives [B, A, C, D], then Move(3,1) gives [B, D, A, C].
                        collection.Move(i, newIndex++);
                    }
                }
            }
        }
        public static string ToTitleCase(this string input)
        {
            // Lowercasing first matters because TextInfo.ToTitleCase leaves all-uppercase words
            // unchanged; "HELLO WORLD" becomes "Hello World".
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(input.ToLowerInvariant());
        }

        private static bool CollectionHasCorrectPromotion(this ObservableCollection<AppUsageDetailViewModel> collection)
        {
            // The && order guards TopItemIsActive, which reads index 0 and is reached only after
            // the count check passes.
            return collection.CollactionHasValue() && collection.HasActiveApp() && collection.TopItemIsActive();
        }
        private static bool TopItemIsActive(this ObservableCollection<AppUsageDetailViewModel> collection)
        {
            return collection[0].IsActive;
        }
        private static bool HasActiveApp(this ObservableCollection<AppUsageDetailViewModel> collection)
        {
            return collection.Any(x => x.IsActive);
        }
        private static bool CollactionHasValue(this ObservableCollection<AppUsageDetailViewModel> collection)
        {
            return collection?.Count > 0;
        }
    }
}
