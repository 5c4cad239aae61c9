/*
 * Runs one card sale through the service from the command line. It registers a client under "POS1"
 * at the given address, prints the connected terminals, starts a transaction for the amount on the
 * given terminal, and polls its status each second until it leaves the waiting states. It then
 * prints the result and ticket. The exit code is 0 only when the final state is "Ok", 2 on too few
 * arguments, and 1 otherwise.
 */
using System;
using System.Globalization;
using System.Threading;
using WWClient;
using WWTransac;

namespace WWClientExample
{
    /// <summary>
    /// A point-of-sale program's card sale through WWService:
    ///   mono WWClientExample.exe http://127.0.0.1:6127/ T6001 12.50
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: WWClientExample.exe <service address> <terminal id> <amount>");
                return 2;
            }
            WWClientListClass clients = new WWClientListClass();
            string error = "";
            if (!clients.Add("POS1", args[0], ref error))
            {
                Console.WriteLine(error);
                return 1;
            }
            WWComClass client = clients.Get("POS1");
            Console.WriteLine("Connected terminals (id*description):\n" + client.GetTerminalList());

            // The invariant culture makes "12.50" read as 12.5 whatever the machine's locale.
            StatusReponseClass status = client.NewTransac(double.Parse(args[2], CultureInfo.InvariantCulture), args[1], "Example sale @transacid");
            Console.WriteLine("NewTransac: " + status.Status + " " + status.Description);
            if (status.StatusCode != 1)
                return 1;
            // On success the Description holds the transaction id that every later call uses.
            string id = status.Description;
            // Any status other than the three listed ends polling.
            do
            {
                Thread.Sleep(1000);
                status = client.GetTransacStatus(id);
                Console.WriteLine("Status: " + status.Status + " " + status.Description);
            }
            while (status.Status == "Waiting" || status.Status == "OnTerminal" || status.Status == "TerminalReconnected");

            TransactionReponseClass result = client.GetTransactionReponse(id);
            Console.WriteLine("Result: " + result.State + " " + result.Message);
            Console.WriteLine("Amount: " + result.AuthorizedAmount + " authorization " + result.AuthorizationCode + " card " + result.CardName + " " + result.ClippedPAN);
            Console.WriteLine(result.CustomerTicket);
            return result.State == "Ok" ? 0 : 1;
        }
    }
}
