using System.Collections.Generic;

namespace LorreLio.Models.Google
{
    /// <summary>
    /// Reply of the Google place autocomplete API.
    /// </summary>
    public class GoogleAddresses
    {
        public List<Prediction> predictions { get; set; }
    }

    /// <summary>
    /// One suggested address; the search list shows description.
    /// </summary>
    public class Prediction
    {
        public string description { get; set; }
    }
}
