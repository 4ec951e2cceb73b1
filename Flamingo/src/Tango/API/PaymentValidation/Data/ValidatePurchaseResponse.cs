using Newtonsoft.Json;

namespace Tango.API.PaymentValidation.Data {
    /// <summary>
    /// Reply from purchase validation; its JSON names must match the server exactly, and a
    /// misspelled name would leave its property unset.
    /// </summary>
    public class ValidatePurchaseResponse {
        /// <summary>
        /// Создаёт новый объект типа ValidatePurchaseResponse.
        ///
        /// </summary>
        public ValidatePurchaseResponse() {
        }
        /// <summary>
        /// Получает или задает значение newBalance.
        /// </summary>
        [JsonProperty("newBalance")]
        public virtual string NewBalance {get;set;}

        /// <summary>
        /// Получает или задает значение purchasedQuantity.
        /// </summary>
        [JsonProperty("purchasedQuantity")]
        public virtual string PurchasedQuantity {get;set;}

        /// <summary>
        /// Получает или задает значение succenss.
        /// </summary>
        [JsonProperty("succenss")]
        public virtual bool? Succenss {get;set;}

        /// <summary>
        /// Has no JsonProperty, so Json.NET maps it under the name "ETag".
        /// </summary>
        public virtual string ETag{ get; set; }

    }
}
