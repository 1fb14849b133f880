/*
 * Carries the barcode fragment used to search scrapped units.
 */
using System;
using System.Runtime.Serialization;


namespace IDEA.TestRuns.DB
{
    [DataContract]
    public class ScrapUnitQueryRequest
    {
        [DataMember] public string BarcodeChunk { get; set; }


        public ScrapUnitQueryRequest()
        {
        }

        public ScrapUnitQueryRequest(string barcodeChunk)
        {
            // Blank or whitespace-only input throws; otherwise surrounding whitespace is trimmed,
            // so "  AB12 " is stored as "AB12".
            if (string.IsNullOrWhiteSpace(barcodeChunk))
                throw new ArgumentException($"'{nameof(barcodeChunk)}' cannot be null or whitespace.", nameof(barcodeChunk)); 
            
            BarcodeChunk = barcodeChunk.Trim();
        }
    }
}
