using System;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;

namespace LandaTro.helpers
{
    /// <summary>
    /// Applies Outlook categories (Conditional Formatting targets) on sent messages.
    /// </summary>
    public static class OutlookCategoryHelper
    {
        /// <summary>
        /// CRM custom-property name whose value becomes the category, e.g. "Hot Lead".
        /// </summary>
        public const string CrmStatusPropertyName = "CRM Status";

        /// <summary>
        /// Reads a value from a JSON custom-properties array by property name.
        /// </summary>
        public static string GetCustomPropertyValue(JArray customProperties, string propertyName)
        {
            if (customProperties == null || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            for (var i = 0; i < customProperties.Count; i++)
            {
                // Entries without "name" or "value" give null; the first entry whose name matches
                // wins, even when its value is blank.
                var name = (string)customProperties[i]["name"];
                if (!string.Equals(name, propertyName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var value = (string)customProperties[i]["value"];
                if (string.IsNullOrWhiteSpace(value))
                {
                    return null;
                }

                return value.Trim();
            }

            return null;
        }

        /// <summary>
        /// Creates the master category when it does not exist (idempotent).
        /// </summary>
        public static void EnsureCategoryExists(string categoryName, OlCategoryColor color)
        {
            if (string.IsNullOrWhiteSpace(categoryName))
            {
                return;
            }

            // Works on the session's master category list; the name check ignores case, so an
            // existing "hot lead" satisfies "Hot Lead".
            var categories = Globals.ThisAddIn.Application.Session.Categories;
            foreach (Category existing in categories)
            {
                if (string.Equals(existing.Name, categoryName, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }

            categories.Add(categoryName.Trim(), color);
        }

        public static bool ItemHasCategory(string categories, string categoryName)
        {
            if (string.IsNullOrWhiteSpace(categories) || string.IsNullOrWhiteSpace(categoryName))
            {
                return false;
            }

            // Outlook keeps item categories as one comma-separated string, so a category name that
            // contains a comma cannot be matched.
            var parts = categories.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                if (string.Equals(part.Trim(), categoryName.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Registers the category on the item. Call before <see cref="MailItem.Send"/>.
        /// </summary>
        /// <param name="saveItem">
        /// Only <c>true</c> for drafts/compose items not yet sent. Never save a sent item.
        /// </param>
        public static bool TryApplyCategory(MailItem mailItem, string categoryName, OlCategoryColor color = OlCategoryColor.olCategoryColorGreen, bool saveItem = false)
        {
            if (mailItem == null || string.IsNullOrWhiteSpace(categoryName))
            {
                return false;
            }

            var name = categoryName.Trim();
            // The master category is created even when the item already has the name, which keeps
            // Conditional Formatting rules able to find it.
            EnsureCategoryExists(name, color);

            if (ItemHasCategory(mailItem.Categories, name))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(mailItem.Categories))
            {
                mailItem.Categories = name;
            }
            else
            {
                // Appends with ", ", e.g. "Red, Hot Lead", and keeps the item's existing
                // categories.
                mailItem.Categories = mailItem.Categories.Trim() + ", " + name;
            }

            // The change is not saved by default; when the caller's Send runs afterwards, it keeps
            // the category.
            if (saveItem)
            {
                mailItem.Save();
            }
            return true;
        }

        /// <summary>
        /// Applies category from EmailUploadMeta <c>CRM Status</c> custom property, if present.
        /// </summary>
        public static bool TryApplyCrmStatusCategory(MailItem mailItem, JArray customProperties, bool saveItem = false)
        {
            var categoryName = GetCustomPropertyValue(customProperties, CrmStatusPropertyName);
            if (string.IsNullOrEmpty(categoryName))
            {
                return false;
            }

            // Always green; the category color comes from the master list, so an existing category
            // keeps its own color.
            return TryApplyCategory(mailItem, categoryName, OlCategoryColor.olCategoryColorGreen, saveItem);
        }
    }
}
