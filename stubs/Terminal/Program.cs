// STAND-IN for the payment terminal (a device). It connects to the host's port, identifies
// itself, shows each sale it is sent and lets the person at its standard input approve ("y") or
// decline (anything else) it, then answers in the C-TEP replacement's line protocol (fields
// tab-separated and URI-escaped). It remembers its last transaction for the last-transaction request.
//   mono Terminal.exe <host> <port> [identifier]
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Terminal
{
    static class Program
    {
        static string[] LastResult;
        static int AuthorizationCount;

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Terminal.exe <host> <port> [identifier]");
                return 2;
            }
            string identifier = args.Length > 2 ? args[2] : "T" + args[1];
            TcpClient client = new TcpClient(args[0], int.Parse(args[1]));
            StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
            StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            writer.WriteLine(Join("HELLO", identifier, "Stand-in", "SN-" + identifier, "1.0", "EMV-1.0"));
            Console.WriteLine("Terminal " + identifier + " connected to " + args[0] + ":" + args[1]);

            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] f = Array.ConvertAll(line.Split('\t'), Uri.UnescapeDataString);
                switch (f[0])
                {
                    case "SALE":
                        writer.WriteLine(Join(Sale(f, identifier)));
                        break;
                    case "LAST":
                        Console.WriteLine("Last transaction asked");
                        string[] last = LastResult ?? Result("1", "No transaction on this terminal", "2000", "0", "", "", "", "", "", "");
                        last[0] = "LAST_RESULT";
                        writer.WriteLine(Join(last));
                        break;
                    case "CARDINFO":
                        Console.WriteLine("Card info asked (" + f[1] + ")");
                        writer.WriteLine(Join("CARDINFO_RESULT", "0", "", "0000", DateTime.Now.ToString("o"), ClippedPAN, "TK" + identifier));
                        break;
                    default:
                        Console.WriteLine(string.Join(" ", f));
                        break;
                }
            }
            Console.WriteLine("Disconnected");
            return 0;
        }

        const string ClippedPAN = "6703 XXXX XXXX 1234";

        /// <summary>
        /// f: SALE, action, amount, currency, merchant text, sale system action identifier,
        /// acquirer discretionary data, proprietary data.
        /// </summary>
        static string[] Sale(string[] f, string identifier)
        {
            Console.WriteLine("Sale " + f[2] + " " + f[3] + " (" + f[1] + ") text '" + f[4] + "' id " + f[5] + " acquirer data '" + f[6] + "'");
            Console.WriteLine("Approve? [y/n]");
            string answer = Console.ReadLine();
            string[] result;
            if (answer != null && answer.Trim().ToLowerInvariant() == "y")
            {
                string code = (++AuthorizationCount).ToString("D6");
                string ticket = f[4] + "\n" + f[2] + " " + f[3] + "\n" + ClippedPAN + "\nAUTH " + code;
                result = Result("0", "", "0000", f[2], code, f[5], f[7], ClippedPAN, "CLIENT\n" + ticket, "MERCHANT\n" + ticket);
                Console.WriteLine("Approved " + code);
            }
            else
            {
                result = Result("1", "Transaction declined on terminal " + identifier, "2629", "0", "", f[5], f[7], "", "", "");
                Console.WriteLine("Declined");
            }
            result[17] = f[4];
            LastResult = (string[])result.Clone();
            return result;
        }

        /// <summary>The fields of a sale answer, in the order the C-TEP replacement reads them.</summary>
        static string[] Result(string errorCode, string description, string incident, string amount, string authorization,
            string actionIdentifier, string proprietaryData, string pan, string clientTicket, string merchantTicket)
        {
            bool approved = errorCode == "0";
            return new string[] { "SALE_RESULT", errorCode, description, incident, DateTime.Now.ToString("o"), "0",
                amount, authorization, actionIdentifier, proprietaryData, approved ? "1" : "", approved ? "Bancontact" : "",
                approved ? "BC" : "", pan, clientTicket, merchantTicket, "0", "" };
        }

        static string Join(params string[] fields)
        {
            return string.Join("\t", Array.ConvertAll(fields, Uri.EscapeDataString));
        }
    }
}
