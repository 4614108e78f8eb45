using MISSyncCore.AttWS;
using MISSyncCore.Configuration;
using System;
using System.Collections;
using System.Web.Services.Protocols;

namespace MISSyncCore.Attendance
{
    //// Deciding where to write the data to. Web, Or File
    /// <summary>
    /// The base class for all export types
    /// </summary>
    public class Export
    {
        /// <summary>
        /// The merged data that will be exported
        /// </summary>
        protected ArrayList mergedData;

        /// <summary>
        /// A holder for whether or not to ignore future dates more than one day in the future.
        /// </summary>
        protected bool ignoreFurureDates;

        /// <summary>
        /// The constructor for the base class that will initialise the merged dataset ready for manipulation in child classes.
        /// </summary>
        /// <param name="attendanceData">The merged dataset that needs to be exported</param>
        public Export(ArrayList attendanceData)
        {
            this.mergedData = attendanceData;
            // Future-date filtering is on for every export, and nothing shown turns it off.
            this.ignoreFurureDates = true;
        }

        /// <summary>
        /// This function will be overridden in child classes.
        /// </summary>
        public virtual void ExportTo()
        {
            // Calling ExportTo on a plain Export always throws; subclasses must override it.
            throw new ApplicationException("No export defined.");
        }
    }

    /// <summary>
    /// Export class that inherits from the base export class and defines what to do with the data when exporting
    /// or uploading to the web service in AltaNix
    /// </summary>
    public class ExportToWeb : Export
    {
        /// <summary>
        /// The original dataset (what was imported from AltaNix)
        /// </summary>
        private ArrayList originalData;

        /// <summary>
        /// The dataset that needs to be uploaded after comparisons take place
        /// </summary>
        private ArrayList uploadData;

        /// <summary>
        /// The number of records that should be batched up and sent
        /// </summary>
        private int nextBatchNumber;

        /// <summary>
        /// The current array position; Mainly used for upload functionality (I.e. amount uploaded, so far)
        /// </summary>
        private int arrayPosition;

        /// <summary>
        /// The feedback messages that should be displayed to the user after uploading has complete
        /// </summary>
        private string[] feedbackMessages;

        /// <summary>
        /// The amount of retries that we should make during an upload (mainly used for resends)
        /// </summary>
        private int numberOfUploadRetries;

        /// <summary>
        /// This is compared with numberOfUploadRetries using &lt;=.
        /// </summary>
        private const int uploadRetryThreshold = 5;

        /// <summary>
        /// Getter for the arrayPosition variable for showing how many diners have been sent to the server
        /// </summary>
        public int NumberUploaded
        {
            get { return arrayPosition; }
        }

        /// <summary>
        /// Getter for the uploadData variable for showing how many diners require uploading to the server
        /// </summary>
        public int NumberOfRecordsToUpload
        {
            get { return uploadData.Count; }
        }

        /// <summary>
        /// Getter the property for the feedbackMessages variable in order to return the messages from the upload
        /// </summary>
        public string[] FeedbackMessages
        {
            get { return feedbackMessages; }
        }

        /// <summary>
        /// The constructor for this calss that calls off to its parent (base) class to set up class variables
        /// and then perform additional variable initialisation that is needed specific to this child class.
        /// </summary>
        /// <param name="unmodifiedData">The original dataset that is held within AltaNix's database (if null is sent as a param, a blank arraylist will be created)</param>
        /// <param name="modifiedData">The dataset that contains the modifications that have been made to the original dataset</param>
        public ExportToWeb(ArrayList unmodifiedData, ArrayList modifiedData) : base(modifiedData)
        {
            // The default batch size is 10, reduced to the upload count when fewer records are
            // queued. That can leave it at 0 when nothing changed.
            this.nextBatchNumber = 10;
            this.arrayPosition = 0;

            if (unmodifiedData != null)
            {
                this.originalData = unmodifiedData;
            }
            else
            {
                // This can occur when there is nothing to upload (i.e. no modifications have been made to the dataset)
                this.originalData = new ArrayList();
            }

            // Diff must run before the batch size is clamped, because it is what creates
            // uploadData.
            Diff();

            // This section works out the number of records to send in the upload (need to make sure that we don't try to send more than in the dataset that needs uploading)
            if (this.uploadData.Count < this.nextBatchNumber)
            {
                this.nextBatchNumber = this.uploadData.Count;
            }
        }

        /// <summary>
        /// This function locates all updated rows in the AltaNix cache dataset and adds this data into memory
        /// that is then used for uploading.
        /// </summary>
        private void Diff()
        {
            this.uploadData = new ArrayList();
            bool matchFoundInOriginalDataSet;

            // Diners are matched on DinerID and their meal events on the exact AttendanceDate
            // string, so both sets must format dates the same way. The comparison is a nested
            // scan, roughly diners squared times events squared.
            foreach (DinerAttendance onlineDinner in this.mergedData)
            {
                matchFoundInOriginalDataSet = false;

                foreach (DinerAttendance dinnerRecord in this.originalData)
                {
                    if (dinnerRecord.DinerID == onlineDinner.DinerID)
                    {
                        matchFoundInOriginalDataSet = true;

                        foreach (AttendanceRecord mealEvent in dinnerRecord.MealEvents)
                        {
                            foreach (AttendanceRecord attendanceRow in onlineDinner.MealEvents)
                            {
                                if (mealEvent.AttendanceDate == attendanceRow.AttendanceDate)
                                {
                                    if (mealEvent.Attended != attendanceRow.Attended || mealEvent.MealType != attendanceRow.MealType)
                                    {
                                        // A merged row with meal type 0 has no meal to send; the
                                        // old meal is taken back instead (see the else below).
                                        if (attendanceRow.MealType != 0)
                                        {
                                            // We are dealing with a legitimate attendance change in the AltaNix dataset...
                                            if (mealEvent.Attended != attendanceRow.Attended && mealEvent.MealType == attendanceRow.MealType)
                                            {
                                                // Just change the attendance flag for this meal, as the MIS record is the same
                                                StoreMealEventForUpload(onlineDinner.DinerID, attendanceRow, false);
                                            }

                                            // When the meal type differs, the old meal is sent
                                            // with Attended forced to false and then the new meal
                                            // is sent as recorded. Both events go into the same
                                            // list in that order, so the removal is uploaded
                                            // before or in the same batch as its replacement.
                                            if (mealEvent.MealType != attendanceRow.MealType)
                                            {
                                                // We need to remove the old MIS record, and add the new attendance
                                                if (mealEvent.MealType != 0)
                                                {
                                                    StoreMealEventForUpload(onlineDinner.DinerID, mealEvent, true);
                                                }

                                                if (attendanceRow.MealType != 0)
                                                {
                                                    StoreMealEventForUpload(onlineDinner.DinerID, attendanceRow, false);
                                                }
                                            }
                                        }
                                        else if (mealEvent.MealType != 0)
                                        {
                                            // The meal was cleared, so the old one is removed.
                                            StoreMealEventForUpload(onlineDinner.DinerID, mealEvent, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // A diner missing from the original set has every meal event queued, unchanged or
                // not. When the original set is empty, every diner in the merged set takes this
                // path.
                if (!matchFoundInOriginalDataSet)
                {
                    // If we didn't find a match on the diner record (i.e. the diner is new) when comparing data to the altanix dataset...Then upload all data for this diner.
                    // An example of this would be where a new diner has been exported to the cache from MIS and they have MIS Meal data
                    foreach (AttendanceRecord mealEvent in onlineDinner.MealEvents)
                    {
                        StoreMealEventForUpload(onlineDinner.DinerID, mealEvent, false);
                    }
                }
            }
        }

        /// <summary>
        /// This method will handle uploading the data in the dataset to the AltaNix cache webservice
        /// </summary>
        public override void ExportTo()
        {
            // Retries are counted across the calls of one upload, and reset when a batch is
            // accepted.
            ArrayList toUpload = new ArrayList();

            // Clamps the batch to what is left, so the last batch never reads past the end of
            // uploadData. When nothing is left the batch is empty and an empty array is still
            // sent.
            if (this.nextBatchNumber > (this.uploadData.Count - this.arrayPosition))
            {
                this.nextBatchNumber = this.uploadData.Count - this.arrayPosition;
            }

            for (int i = this.arrayPosition; i < (this.arrayPosition + this.nextBatchNumber); i++)
            {
                toUpload.Add(this.uploadData[i]);
            }

            UploadResults results;
            try
            {
                results = Upload(toUpload);
            }
            catch
            {
                throw;
            }

            // The position only advances when the server accepts the batch. On a resend the same
            // records are sent again, in a batch of the size the server asks for.
            if (results.resendBatch == false)
            {
                arrayPosition += this.nextBatchNumber;
                this.numberOfUploadRetries = 0;
            }

            // The server decides the size of the next batch. The first batch is at most 10
            // records, set in the constructor.
            nextBatchNumber = results.nextAmountToSend;
            feedbackMessages = results.messages;
        }

        /// <summary>
        /// Used for adding attendance rows from the merged dataset into the upload dataset
        /// </summary>
        /// <param name="dinerId">The dinnie ID of the diner that we want to upload data for</param>
        /// <param name="mealEvent">The meal event data</param>
        /// <param name="removeAttendance">Whether or not to remove attendance based on the supplied meal event data</param>
        private void StoreMealEventForUpload(string dinerId, AttendanceRecord mealEvent, bool removeAttendance)
        {
            if (this.ignoreFurureDates)
            {
                // Past days can still be imported, but no future events more than a day ahead sent...
                if (DateTime.Parse(mealEvent.AttendanceDate) > DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd 23:59:59")))
                {
                    // Just ignore the meal event!
                    return;
                }
            }

            AttWS.MealEvent event2Upload = new AttWS.MealEvent();
            event2Upload.DinerId = dinerId;
            event2Upload.MealEventDate = mealEvent.AttendanceDate;
            event2Upload.MealType = mealEvent.MealType;
            if (removeAttendance)
            {
                event2Upload.Attended = false;
            }
            else
            {
                event2Upload.Attended = mealEvent.Attended;
            }

            uploadData.Add(event2Upload);
        }

        /// <summary>
        /// This method will handle the complete upload procedure and webservice instantiation for our cached upload dataset
        /// </summary>
        /// <param name="recordsToUpload">The records that need uploading to AltaNix cache via the webservice</param>
        /// <returns>The results of the upload process (i.e. how many records were successfully uploaded, and also messages relating to the event)</returns>
        private UploadResults Upload(ArrayList recordsToUpload)
        {
            UploadResults ret;
            // The web service method takes a typed array, so the untyped batch list is copied into
            // one.
            AttWS.MealEvent[] data = new AttWS.MealEvent[recordsToUpload.Count];

            int rCount = 0;
            foreach (AttWS.MealEvent r in recordsToUpload)
            {
                data[rCount] = r;

                rCount++;
            }

            try
            {
                webServiceCedentials wsCreds = Security.GetWebServiceCredentials();

                ret = WebService.ConnectToAttendanceWebService().UploadAttendance(wsCreds.username, wsCreds.password, wsCreds.orgid, data);

                // An empty reply is turned into this exception so the handler below can recognise
                // it by its message text. Changing either string breaks the match.
                if (ret == null)
                {
                    throw new ApplicationException("Server returned no results.");
                }
            }
            catch (Exception ex)
            {
                LogFile.AddLog(ex);
                if (ex.Message == "Server returned no results.")
                {
                    // This allows retries while the count is 0 to 5, i.e. up to six retries. Each
                    // retry asks for a batch of one record.
                    if (this.numberOfUploadRetries <= ExportToWeb.uploadRetryThreshold)
                    {
                        ret = new UploadResults();
                        ret.resendBatch = true;
                        ret.nextAmountToSend = 1;
                        this.numberOfUploadRetries++;
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }
            return ret;
        }
    }
}
