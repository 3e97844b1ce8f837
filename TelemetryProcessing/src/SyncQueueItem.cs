/*
 * Packs one binding model as JSON along with a tag naming which of two model types it holds, and
 * converts it back on request.
 */
using System;

using Newtonsoft.Json;

using SyreBex.BindingModels;

namespace TelemetryProcessing
{
    public class SyncQueueItem
    {
        #region Enums

        public enum JsonDataType
        {
            Telemetry_SessionBindingModel = 1,
            Analysis_LapBindingModel = 2
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each item gets a fresh GUID. Only the explicit constructor replaces it; the convenience
        /// constructors keep the generated one.
        /// </summary>
        public Guid RecordID { get; private set; } = Guid.NewGuid();
        public JsonDataType DataType { get; private set; }
        public string SerializedData { get; private set; }

        #endregion

        #region Constructor

        public SyncQueueItem(Guid recordID, JsonDataType dataType, string serializedData)
        {
            this.RecordID = recordID;
            this.DataType = dataType;
            this.SerializedData = serializedData;
        }

        #endregion

        #region Convenience Constructors

        public SyncQueueItem(Telemetry_SessionBindingModel session)
        {
            DataType = JsonDataType.Telemetry_SessionBindingModel;
            // Serialised at construction with Json.NET, so later changes to the session object are
            // not reflected in the item.
            SerializedData = JsonConvert.SerializeObject(session);
        }

        public SyncQueueItem(Analysis_LapBindingModel analysisLap)
        {
            DataType = JsonDataType.Analysis_LapBindingModel;
            SerializedData = JsonConvert.SerializeObject(analysisLap);
        }



        #endregion

        #region Data Retrieval

        public Telemetry_SessionBindingModel AsTelemetry_SessionBindingModel()
        {
            // Returns null when the tag names the other type, without attempting to deserialise.
            // The same check guards AsAnalysis_LapBindingModel.
            if (DataType != JsonDataType.Telemetry_SessionBindingModel)
                return null;

            return JsonConvert.DeserializeObject<Telemetry_SessionBindingModel>(this.SerializedData);
        }

        public Analysis_LapBindingModel AsAnalysis_LapBindingModel()
        {
            if (DataType != JsonDataType.Analysis_LapBindingModel)
                return null;

            return JsonConvert.DeserializeObject<Analysis_LapBindingModel>(this.SerializedData);
        }

        #endregion
    }
}
