using System.Collections.Generic;
using Newtonsoft.Json;

namespace Controller.Printing.Services
{
    /// <summary>
    /// The bar code design the design screen keeps: the element being edited and the controls added to the
    /// label, each as field name -> value.
    /// </summary>
    public class BarcodeDesignDTO
    {
        public Dictionary<string, string> Current { get; set; } = new Dictionary<string, string>();
        public List<Dictionary<string, string>> Controls { get; set; } = new List<Dictionary<string, string>>();
    }

    public partial class PrintingService
    {
        /// <summary>The kept bar code design; an empty one when none is kept.</summary>
        public BarcodeDesignDTO loadBarcodeDesign()
        {
            string json = printRepository.getBarcodeDesignJson();
            return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<BarcodeDesignDTO>(json)) ?? new BarcodeDesignDTO();
        }

        public void saveBarcodeDesign(BarcodeDesignDTO design)
            => printRepository.saveBarcodeDesignJson(JsonConvert.SerializeObject(design ?? new BarcodeDesignDTO()));
    }
}
