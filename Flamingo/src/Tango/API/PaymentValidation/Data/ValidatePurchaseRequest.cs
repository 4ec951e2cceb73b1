using Newtonsoft.Json;

namespace Tango.API.PaymentValidation.Data {
    /// <summary>
    /// Body sent to validate an in-app purchase. Every field is a string, so numbers and blobs must
    /// be turned into text before they are sent.
    /// </summary>
    public class ValidatePurchaseRequest {
        /// <summary>
        /// Создаёт новый объект типа ValidatePurchaseRequest.
        ///
        /// </summary>
        public ValidatePurchaseRequest() {
        }
        /// <summary>
        /// Получает или задает значение platform.
        /// </summary>
        [JsonProperty("platform")]
        public virtual string Platform {get;set;}

        /// <summary>
        /// Получает или задает значение productId.
        /// </summary>
        [JsonProperty("productId")]
        public virtual string ProductId {get;set;}

        /// <summary>
        /// Получает или задает значение purchaseData.
        /// </summary>
        [JsonProperty("purchaseData")]
        public virtual string PurchaseData {get;set;}

        /// <summary>
        /// Получает или задает значение session.
        /// </summary>
        [JsonProperty("session")]
        public virtual string Session {get;set;}

        /// <summary>
        /// Получает или задает значение transactionId.
        /// </summary>
        [JsonProperty("transactionId")]
        public virtual string TransactionId {get;set;}

        /// <summary>
        /// Получает или задает значение validationInfo.
        /// </summary>
        [JsonProperty("validationInfo")]
        public virtual string ValidationInfo {get;set;}

        /// <summary>
        /// Has no JsonProperty, so Json.NET serialises it under the name "ETag" and writes null
        /// when it is not set.
        /// </summary>
        public virtual string ETag{ get; set; }
    }
}
