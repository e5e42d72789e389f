/*
 * Works out a VAT multiplier for a date from a list of dated percentage rates. Each call downloads
 * the rate list, rewrites the local VATRates.json only when its content changed, and then always
 * reads the local copy. That way the file is the fallback when a download fails. After the first
 * failed download the process stops trying and uses the local file only.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace RenmeRix
{
    public static class Vat
    {
        /// <summary>
        /// Each read runs a full RateAtDate for the current local time, including a download
        /// attempt.
        /// </summary>
        public static double Rate
        {
            get
            {
                return RateAtDate(DateTime.Now);
            }
        }
        /// <summary>
        /// Reads the cached file from the current working directory, which need not be the
        /// executable's folder, and returns an empty string if it can't be read.
        /// </summary>
        private static string LocalRatesJson
        {
            get
            {
                try
                {
                    using (var reader = new StreamReader(new FileStream(Environment.CurrentDirectory + @"\VATRates.json", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        return reader.ReadToEnd();
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Static, so once set it stays true for the life of the process and all later calls skip
        /// the download.
        /// </summary>
        private static bool ErrorInDownloadingRates = false;
        public static double RateAtDate(DateTime date)
        {
            List<VatRate> LatestRatesLocal = null;

            // Get the latest JSON rates from the server and save them locally
            if (!ErrorInDownloadingRates)
            {
                try
                {
                    LatestRatesLocal = JsonConvert.DeserializeObject<List<VatRate>>(Web.String.GetString("https://vat-source.example/VATRates.json"));
                    if (LatestRatesLocal != null)
                    {
                        // The downloaded list is re-serialized indented and compared with the file
                        // text, so the file is rewritten only when the content differs.
                        string serializedOutput = JsonConvert.SerializeObject(LatestRatesLocal, Formatting.Indented);
                        if (LocalRatesJson != serializedOutput)
                        {
                            System.IO.File.WriteAllText(Environment.CurrentDirectory + @"\VATRates.json", serializedOutput);
                        }
                    }
                    else
                    {
                        Log.Write("Error in downloading latest Vat Rates from https://vat-source.example/VATRates.json, using local rate of: 1.15", Color.Blue);
                        ErrorInDownloadingRates = true;
                    }
                }
                catch (Exception)
                {
                    // Any download, parse or write failure is swallowed here; the local file is
                    // still read below.
                    ErrorInDownloadingRates = true;
                }
            }
            // Read the LOCAL Json VAT rates in order to use them (This is in case the latest rates could not be downloaded)
            LatestRatesLocal = JsonConvert.DeserializeObject<List<VatRate>>(LocalRatesJson);
            // If the local copy yields no list, no rate can be worked out, and the exception asks
            // for the file to be placed by hand.
            if (LatestRatesLocal == null)
            {
                throw new Exception("Please manually download the file from https://vat-source.example/VATRates.json and place it in the same folder as the application executable");
            }
            // Get Rate
            double rate = 15;
            // The first entry whose range holds the date wins, with both ends inclusive. If none
            // matches, 15 is used.
            foreach (var vatRate in LatestRatesLocal)
            {
                if (date >= vatRate.FromDate && date <= vatRate.ToDate)
                {
                    rate = vatRate.Rate;
                    break;
                }
            }
            // Turns a percentage into a multiplier: a rate of 15 gives (15 + 100) / 100 = 1.15.
            return (rate + 100) / 100;
        }

    }
    /// <summary>
    /// One entry of the rate list as read from JSON: a percentage that applies from FromDate
    /// through ToDate.
    /// </summary>
    public struct VatRate
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public double Rate { get; set; }
    }
}
