// REPLACEMENT: stands in for the retail transactions of the terminal maker's C-TEP .NET library.
// Requests go to the terminal as lines (see Service.cs); its answers come back on the
// connection's reader thread and are handed to the callback given with the request.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CTEPDotNetLib.Transactions.Retail
{
    public enum SaleAction { CHECK_THEN_PAY }

    public enum CardInfoOption { WITH_SALE, WITHOUT_SALE }

    public delegate void SaleResultCallback(SaleResult result);
    public delegate void LastTransactionResultCallback(LastTransactionResult result);
    public delegate void RequestCardInfoResultCallback(RequestCardInfoResult result);

    /// <summary>
    /// Four bytes that travel to the terminal with a sale and come back unchanged in its result.
    /// </summary>
    public class SaleSystemActionIdentifier
    {
        private readonly byte[] bytes;

        public SaleSystemActionIdentifier(byte b1, byte b2, byte b3, byte b4)
        {
            bytes = new byte[] { b1, b2, b3, b4 };
        }

        internal static SaleSystemActionIdentifier Parse(string pText)
        {
            if (string.IsNullOrEmpty(pText))
                return null;
            string[] parts = pText.Split('-');
            return new SaleSystemActionIdentifier(Convert.ToByte(parts[0], 16), Convert.ToByte(parts[1], 16), Convert.ToByte(parts[2], 16), Convert.ToByte(parts[3], 16));
        }

        public override string ToString()
        {
            return BitConverter.ToString(bytes);
        }
    }

    public class SaleResult
    {
        private readonly string[] fields;
        private readonly CTEPError saleError;

        /// <summary>
        /// pFields: the answer's tag, then error code, error description, incident code, time stamp,
        /// backup mode, authorized amount, authorization code, sale system action identifier,
        /// proprietary data (hex), acquirer id, card brand name, card brand id, clipped PAN, client
        /// ticket, merchant ticket, signature required, merchant text.
        /// </summary>
        internal SaleResult(string[] pFields)
        {
            fields = pFields;
            saleError = new CTEPError(int.Parse(fields[1], CultureInfo.InvariantCulture), fields[2], fields[3]);
        }

        public CTEPError error() { return saleError; }
        public DateTime timeStamp() { return DateTime.Parse(fields[4], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); }
        public bool isBackupMode() { return fields[5] == "1"; }
        public double authorizedAmount() { return double.Parse(fields[6], CultureInfo.InvariantCulture); }
        public string authorizationCode() { return fields[7]; }
        public SaleSystemActionIdentifier saleSystemActionIdentifier() { return SaleSystemActionIdentifier.Parse(fields[8]); }

        public List<byte> proprietaryData()
        {
            if (fields[9] == "")
                return null;
            List<byte> data = new List<byte>();
            for (int i = 0; i + 1 < fields[9].Length; i += 2)
                data.Add(Convert.ToByte(fields[9].Substring(i, 2), 16));
            return data;
        }

        public string acquirerId() { return fields[10]; }
        public string cardBrandName() { return fields[11]; }
        public string cardBrandIdentifier() { return fields[12]; }
        public string clippedPAN() { return fields[13]; }
        public string clientTicket() { return fields[14]; }
        public string merchantTicket() { return fields[15]; }
        public bool signatureRequired() { return fields[16] == "1"; }
        public string merchantText() { return fields[17]; }
    }

    public class LastTransactionResult : SaleResult
    {
        private readonly string terminal;

        internal LastTransactionResult(string[] pFields, string pTerminal) : base(pFields)
        {
            terminal = pTerminal;
        }

        public string terminalIdentifier() { return terminal; }
    }

    public class RequestCardInfoResult
    {
        private readonly string[] fields;

        /// <summary>pFields: tag, error code, description, incident code, time stamp, clipped PAN, token.</summary>
        internal RequestCardInfoResult(string[] pFields) { fields = pFields; }

        public CTEPError error() { return new CTEPError(int.Parse(fields[1], CultureInfo.InvariantCulture), fields[2], fields[3]); }
        public DateTime timeStamp() { return DateTime.Parse(fields[4], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); }
        public string clippedPAN() { return fields[5]; }
        public string token() { return fields[6]; }
    }

    public class SaleTransaction
    {
        private string merchantText = "";
        private SaleSystemActionIdentifier actionIdentifier;
        private SaleResultCallback callback;
        private string acquirerData = "";
        private List<byte> proprietary;

        public SaleTransaction setMerchantText(string pText) { merchantText = pText; return this; }
        public SaleTransaction set(SaleSystemActionIdentifier pIdentifier) { actionIdentifier = pIdentifier; return this; }
        public SaleTransaction set(SaleResultCallback pCallback) { callback = pCallback; return this; }
        public SaleTransaction setAcquirerDiscretionaryData(string pData) { acquirerData = pData; return this; }
        public SaleTransaction setProprietaryData(List<byte> pData) { proprietary = pData; return this; }

        public void send(Terminal pTerminal, SaleAction pAction, double pAmount)
        {
            SaleResultCallback onResult = callback;
            pTerminal.Send("SALE_RESULT", f => { if (onResult != null) onResult(new SaleResult(f)); },
                "SALE", pAction.ToString(), pAmount.ToString(CultureInfo.InvariantCulture), pTerminal.Service.CurrencyCode, merchantText,
                actionIdentifier == null ? "" : actionIdentifier.ToString(), acquirerData,
                proprietary == null ? "" : BitConverter.ToString(proprietary.ToArray()).Replace("-", ""));
        }
    }

    public static class LastTransactionStatusTransaction
    {
        public static void send(Terminal pTerminal, LastTransactionResultCallback pCallback)
        {
            pTerminal.Send("LAST_RESULT", f => pCallback(new LastTransactionResult(f, pTerminal.identifier())), "LAST");
        }
    }

    public static class RequestCardInfoTransaction
    {
        public static void send(Terminal pTerminal, CardInfoOption pOption, int pTimeout, RequestCardInfoResultCallback pCallback)
        {
            pTerminal.Send("CARDINFO_RESULT", f => pCallback(new RequestCardInfoResult(f)), "CARDINFO", pOption.ToString(), pTimeout.ToString(CultureInfo.InvariantCulture));
        }
    }
}
