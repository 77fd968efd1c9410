namespace LandaTro.helpers
{
    using Microsoft.Office.Interop.Outlook;

    public partial class StoreWrapper
    {
        public ThisAddIn ParentObj;

        /// <summary>
        /// Files sent mail: hooks ItemAdd of this store's Sent Items and records the folder path
        /// shown in the settings dialog.
        /// </summary>
        public void assignEvent_Sentitems_ItemAdd()
        {
            SentItemsFolder = _Store.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
            sentitems = SentItemsFolder.Items;
            ((ItemsEvents_Event)sentitems).ItemAdd += Sentitems_ItemAdd;
            if (IsDisplayableFolderPath(SentItemsFolder.FolderPath))
            {
                storeText = SentItemsFolder.FolderPath;
            }
            logInfo("StoreWrapper assignEvent_Sentitems_ItemAdd: " + SentItemsFolder.FolderPath, true);
        }

        /// <summary>
        /// Calendar sync: hooks the store's Calendar items (add, change) and the folder's
        /// BeforeItemMove (deletion).
        /// </summary>
        public void assignCalendarEvents()
        {
            _CalendarFolder = _Store.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            _CalendarItems = _CalendarFolder.Items;
            ((ItemsEvents_Event)_CalendarItems).ItemAdd += _CalendarItems_ItemAdd;
            ((ItemsEvents_Event)_CalendarItems).ItemChange += _CalendarItems_ItemChange;
            ((MAPIFolderEvents_12_Event)_CalendarFolder).BeforeItemMove += OCalendarEvents_BeforeItemMove;
            if (IsDisplayableFolderPath(_CalendarFolder.FolderPath))
            {
                storeTextcal = _CalendarFolder.FolderPath;
            }
            callogInfo("StoreWrapper assignCalendarEvents: " + _CalendarFolder.FolderPath);
        }
    }
}
